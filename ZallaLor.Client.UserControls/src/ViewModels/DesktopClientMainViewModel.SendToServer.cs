/*
 * Validates and starts an upload of documents, a composition, or both, then lets a second entry
 * point add dropped documents to the composition. The upload handler checks the camera, the
 * settings, the destinations and that the chosen option has content, and it can warn about
 * documents that belong to the composition. If background upload is on, it updates the shared
 * uploading counters and the status bar, starts the work with Task.Run without waiting, and clears
 * the pane. If it is off, it uploads while holding Semaphore and then waits for the upload screen
 * to close. DropComposition adds one thumbnail per document page, continuing the page numbering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using ServiceStack;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Properties;
using ZallaLor.Ui.Common.Types;
namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        #region Methods

        /// <summary>
        /// Runs when a SendToServerEvent arrives. A failed camera check returns before the try
        /// block, so IsProcessing keeps its value in that case. Every later exit, whether a return
        /// or an exception, passes through the outer finally.
        /// </summary>
        public async void Handle(SendToServerEvent message)
        {
            if (!await GetCameraSettings().CheckCameraAsync())
            {
                return;
            }

            // The scan progress indicator is hidden before any check runs, so it stays hidden even
            // if validation stops the upload.
            ScanProgressVisibility = Visibility.Hidden;
            try
            {
                // The inner try turns any exception from validation or a foreground upload into a
                // log entry and an error message. The outer finally still runs after it.
                try
                {
                    if (ClientSettings == null)
                    {
                        Logger2.LogError(Application.Current.MainWindow, Resources.SettingsNotLoaded, Resources.ApplicationTitle, null);
                        return;
                    }

                    // Going on requires at least one destination: the web server, an Qualeto server
                    // with a non-empty address, or the cloud. An Qualeto server flag with an empty
                    // address counts as no destination.
                    if (!ClientSettings.UseWebServer)
                    {
                        if (!ClientSettings.UseQualetoServer || string.IsNullOrEmpty(ClientSettings.QualetoServerAddress))
                        {
                            if (!ClientSettings.UseCloud)
                            {
                                Logger2.LogError(Application.Current.MainWindow, Resources.NoDestinationConfigured, Resources.ApplicationTitle, null);
                                return;
                            }
                        }
                    }

                    // The cloud address is checked on its own, separately from the destination
                    // rule above. For example, with UseWebServer true and UseCloud true but
                    // CloudAddress empty, the upload still stops with CloudAddressMissing.
                    if (ClientSettings.UseCloud && string.IsNullOrEmpty(ClientSettings.CloudAddress))
                    {
                        Logger2.LogError(Application.Current.MainWindow, Resources.CloudAddressMissing, Resources.ApplicationTitle, null);
                        return;
                    }

                    // Each option must have something to upload. An UploadOption value outside
                    // these four cases passes this check unchanged and is handled later by the
                    // default branch.
                    switch (message.UploadOption)
                    {
                        case UploadOption.SelectedDocuments:
                            if (!SelectedDocuments.Any())
                            {
                                Logger2.LogError(Application.Current.MainWindow, Resources.NoDocumentsSelected, Resources.ApplicationTitle, null);
                                return;
                            }
                            break;
                        case UploadOption.AllDocuments:
                            if (!Documents.Any())
                            {
                                Logger2.LogError(Application.Current.MainWindow, Resources.NoDocuments, Resources.ApplicationTitle, null);
                                return;
                            }
                            break;
                        case UploadOption.ComposedDocument:
                            if (CompositionThumbnails == null || !CompositionThumbnails.Any())
                            {
                                Logger2.LogError(Application.Current.MainWindow, Resources.NoComposition, Resources.ApplicationTitle, null);
                                return;
                            }
                            break;
                        case UploadOption.AllAndComposedDocuments:
                            // For the combined option, both the composition and the full document
                            // list must be non-empty. The selection plays no part here.
                            if (CompositionThumbnails == null || !CompositionThumbnails.Any() || !Documents.Any())
                            {
                                Logger2.LogError(Application.Current.MainWindow, Resources.NoDocumentsOrComposition, Resources.ApplicationTitle, null);
                                return;
                            }
                            break;
                    }

                    // The warning appears only when the upload leaves out the composition but at
                    // least one composition thumbnail belongs to the documents being sent, as
                    // decided by IsPartOfUpload. Composition uploads never trigger it.
                    if (ClientSettings.WarnBeforeUpload && message.UploadOption != UploadOption.ComposedDocument &&
                        message.UploadOption != UploadOption.AllAndComposedDocuments && CompositionThumbnails != null &&
                        CompositionThumbnails.Any(thumbnail => IsPartOfUpload(thumbnail, message)))
                    {
                        // Only the cancel callback sets this flag. It is read right after
                        // ShowConfirmation returns, so choosing cancel ends the handler before any
                        // document state changes.
                        bool cancelUpload = false;
                        DialogShower.ShowConfirmation(Application.Current.MainWindow, Resources.DocumentsInCompositionWarning, null, () => cancelUpload = true,
                                                      Resources.ApplicationTitle, Resources.ContinueLabel, Resources.CancelLabel);
                        if (cancelUpload)
                        {
                            return;
                        }
                    }

                    // All three conditions must hold. For example, an enabled template with image
                    // processing on but ImageProcessingCount 0 gives false, and both upload paths
                    // then run without image processing.
                    bool imgProcessing = _selectedQualetoTemplate.IsEnabled && _selectedQualetoTemplate.ImageProcessingEnabled &&
                                         ClientSettings.ImageProcessingCount > 0;

                    // The upload screen is resolved from the Caliburn IoC container on first use
                    // and kept afterwards. Clear resets it before each upload so results from an
                    // earlier run are not shown.
                    if (_uploadScreen == null)
                    {
                        _uploadScreen = IoC.Get<IUploadDocumentsScreen>();
                    }
                    _uploadScreen.Clear();

                    switch (message.UploadOption)
                    {
                        case UploadOption.AllDocuments:
                        case UploadOption.SelectedDocuments:
                        {
                            // The chosen set is marked InProgress before either path runs. The
                            // foreground path later sets only the items still InProgress to
                            // Completed, so an item given another state during the upload keeps
                            // that state.
                            IEnumerable<Document> documents = message.UploadOption == UploadOption.SelectedDocuments
                                ? SelectedDocuments
                                : Documents;
                            documents.Each(d => d.UploadState = ProgressState.InProgress);

                            // In background mode the upload runs on the thread pool and the
                            // handler returns without waiting. Exceptions thrown inside that task
                            // do not reach the catch block below.
                            if (_qualetoTemplatesSettings.UploadInBackground)
                            {
                                var metadata = new ZallaLor.WebService.Json.Dto.JsonMetadataUploadRequest();
                                // Metadata is only collected for web server destinations. Every
                                // other destination gets an empty request.
                                if (ClientSettings.UseWebServer)
                                {
                                    metadata = GetMetadata(message);
                                }

                                // When no background upload of documents or compositions is
                                // running, a new batch starts: the uploaded counters go back to
                                // zero and the layout is saved. For example, if 3 documents are
                                // still uploading and 2 more are sent, nothing resets and the
                                // uploading count goes from 3 to 5.
                                if (_documentsUploadingCount == 0 && _compositionUploadingCount == 0)
                                {
                                    _documentsUploadedCount = 0;
                                    _compositionUploadedCount = 0;
                                    SaveLayout(GetLayoutPath());
                                }

                                _documentsUploadingCount = _documentsUploadingCount + documents.Count();
                                // The status bar shows the running totals of documents and
                                // compositions currently uploading in the background, across all
                                // queued requests.
                                _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent(5, Resources.UploadStatusTitle,
                                    string.Format(StringResources.GetString(38219), _documentsUploadingCount, Resources.Documents,
                                                  _compositionUploadingCount, Resources.Compositions)));
                                Task.Run(() => UploadDocumentsInBackground(message, documents, metadata, imgProcessing));
                                // The pane is cleared right after the task starts, so the user can
                                // go on working while the upload runs.
                                ClearPaneForUploadInBackground();
                                break;
                            }

                            // Foreground uploads run one at a time through Semaphore. The release
                            // is in finally, so a failed SendDocuments does not block later
                            // uploads.
                            await Semaphore.WaitAsync();
                            try
                            {
                                await SendDocuments(message, documents, imgProcessing);
                            }
                            finally
                            {
                                Semaphore.Release();
                            }
                            // After the transfer, the screen is told it is finished, and the
                            // handler waits until the user closes it. Only then does it refresh
                            // and mark the remaining documents Completed.
                            _uploadScreen.UploadFinished();
                            await _uploadScreen.WaitForCloseAsync();
                            RefreshAfterUpload();
                            documents.Where(o => o.UploadState == ProgressState.InProgress)
                                     .Each(d => d.UploadState = ProgressState.Completed);
                            break;
                        }
                        case UploadOption.ComposedDocument:
                        {
                            if (_qualetoTemplatesSettings.UploadInBackground)
                            {
                                // Whether the composition is saved comes from the
                                // CompositionUpload setting. Save forces it, DontSave skips it,
                                // and AlwaysAsk sets it only through the yes callback. An unknown
                                // value throws ArgumentOutOfRangeException, which the catch below
                                // shows as an error.
                                bool saveDocument = false;
                                switch (ClientSettings.CompositionUpload)
                                {
                                    case CompositionUpload.Save:
                                        saveDocument = true;
                                        break;
                                    case CompositionUpload.AlwaysAsk:
                                        DialogShower.ShowConfirmation(Application.Current.MainWindow, SaveCompositionQuestion, () => saveDocument = true, null, null,
                                                                      YesLabel, NoLabel);
                                        break;
                                    case CompositionUpload.DontSave:
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }

                                var metadata = new ZallaLor.WebService.Json.Dto.JsonMetadataUploadRequest();
                                if (ClientSettings.UseWebServer)
                                {
                                    metadata = GetMetadata(message);
                                }
                                // The composition files are produced before the pending-upload
                                // question below. Their names go both to PrepareCompositionUpload
                                // and to the background task.
                                var fileNames = SaveCompositionFiles(saveDocument, ClientSettings.SaveFormat, CompositionThumbnails.ToList(),
                                                                     ClientSettings, GetCurrentProfile());
                                var token = new CancellationTokenSource();
                                bool cancelupload = false;
                                // The user is asked only if compositions are already pending and
                                // the queue mode is not AddToQueue. Yes prepares this upload, and
                                // no ends the handler before any counters change. Otherwise the
                                // upload is prepared directly.
                                if (CompositionUploads.Count != 0 && CompositionQueueMode != QueueMode.AddToQueue)
                                {
                                    DialogShower.ShowConfirmation(Application.Current.MainWindow, Resources.CompositionUploadPendingQuestion,
                                                                  () => PrepareCompositionUpload(fileNames, token), () => cancelupload = true, null,
                                                                  YesLabel, NoLabel);
                                    if (cancelupload)
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    PrepareCompositionUpload(fileNames, token);
                                }

                                if (_documentsUploadingCount == 0 && _compositionUploadingCount == 0)
                                {
                                    _documentsUploadedCount = 0;
                                    _compositionUploadedCount = 0;
                                    SaveLayout(GetLayoutPath());
                                }

                                // A composition counts as one item, however many pages it has.
                                _compositionUploadingCount = _compositionUploadingCount + 1;
                                _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent(5, Resources.UploadStatusTitle,
                                    string.Format(StringResources.GetString(38219), _documentsUploadingCount, Resources.Documents,
                                                  _compositionUploadingCount, Resources.Compositions)));
                                // The thumbnails are copied into a list before the background task
                                // starts. ClearPaneForUploadInBackground runs right after Task.Run and
                                // may change CompositionThumbnails while the task is still reading
                                // them.
                                var compositionThumbnailsList = CompositionThumbnails.ToList();
                                // The token source is not passed to this task, unlike the combined
                                // branch. The upload screen is passed with an "as" cast, so the
                                // task receives null if the screen is some other
                                // IUploadDocumentsScreen implementation.
                                Task.Run(() => UploadCompositionInBackground(ClientSettings.SaveFormat, imgProcessing, message, compositionThumbnailsList, metadata, SelectedQualetoTemplate, fileNames, _uploadScreen as UploadDocumentsViewModel));
                                ClearPaneForUploadInBackground();
                                break;
                            }

                            await Semaphore.WaitAsync();
                            try
                            {
                                // The foreground composition upload always fetches metadata,
                                // whatever the destination. It uses the first output settings
                                // entry, file names from GetCompositionFileNamesUpload with false,
                                // and a new Guid for each upload.
                                await UploadComposedDocuments(message, imgProcessing, SelectedQualetoTemplate, GetMetadata(message), _documentManager, OutputSettingsCache[0], CompositionThumbnails.ToList(), GetCompositionFileNamesUpload(false, ClientSettings.SaveFormat), Guid.NewGuid());
                            }
                            finally
                            {
                                Semaphore.Release();
                            }
                            _uploadScreen.UploadFinished();
                            await _uploadScreen.WaitForCloseAsync();
                            RefreshAfterUpload();
                            break;
                        }
                        // The combined option and any unrecognised option both come here. Both
                        // upload the whole Documents list together with the composition.
                        case UploadOption.AllAndComposedDocuments:
                        default:
                        {
                            // All documents are marked InProgress before the save prompt. A cancel
                            // at the pending-upload question returns after this step, so they keep
                            // that state.
                            Documents.Each(d => d.UploadState = ProgressState.InProgress);

                            if (_qualetoTemplatesSettings.UploadInBackground)
                            {
                                bool saveDocument = false;
                                switch (ClientSettings.CompositionUpload)
                                {
                                    case CompositionUpload.Save:
                                        saveDocument = true;
                                        break;
                                    case CompositionUpload.AlwaysAsk:
                                        DialogShower.ShowConfirmation(Application.Current.MainWindow, SaveCompositionQuestion, () => saveDocument = true, null, null,
                                                                      YesLabel, NoLabel);
                                        break;
                                    case CompositionUpload.DontSave:
                                        break;
                                    default:
                                        throw new ArgumentOutOfRangeException();
                                }

                                var metadata = new ZallaLor.WebService.Json.Dto.JsonMetadataUploadRequest();
                                if (ClientSettings.UseWebServer)
                                {
                                    metadata = GetMetadata(message);
                                }
                                var fileNames = SaveCompositionFiles(saveDocument, ClientSettings.SaveFormat, CompositionThumbnails.ToList(),
                                                                     ClientSettings, GetCurrentProfile());
                                var token = new CancellationTokenSource();
                                bool cancelupload = false;
                                if (CompositionUploads.Count != 0 && CompositionQueueMode != QueueMode.AddToQueue)
                                {
                                    DialogShower.ShowConfirmation(Application.Current.MainWindow, Resources.CompositionUploadPendingQuestion,
                                                                  () => PrepareCompositionUpload(fileNames, token), () => cancelupload = true, null,
                                                                  YesLabel, NoLabel);
                                    if (cancelupload)
                                    {
                                        return;
                                    }
                                }
                                else
                                {
                                    PrepareCompositionUpload(fileNames, token);
                                }

                                if (_documentsUploadingCount == 0 && _compositionUploadingCount == 0)
                                {
                                    _documentsUploadedCount = 0;
                                    _compositionUploadedCount = 0;
                                    SaveLayout(GetLayoutPath());
                                }

                                // Every document in the list is added to the counter, plus one
                                // composition.
                                _documentsUploadingCount = _documentsUploadingCount + Documents.Count();
                                _compositionUploadingCount = _compositionUploadingCount + 1;
                                _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent(5, Resources.UploadStatusTitle,
                                    string.Format(StringResources.GetString(38219), _documentsUploadingCount, Resources.Documents,
                                                  _compositionUploadingCount, Resources.Compositions)));
                                // The list is copied before the task starts, for the same reason:
                                // ClearPaneForUploadInBackground runs at once while the background
                                // upload is still going.
                                var compositionThumbnailsList = CompositionThumbnails.ToList();
                                // The same token source given to PrepareCompositionUpload goes to
                                // the background task, so both work with one
                                // CancellationTokenSource.
                                Task.Run(() => UploadDocumentsAndCompositionInBackground(message, fileNames, metadata, token, compositionThumbnailsList));
                                ClearPaneForUploadInBackground();
                                break;
                            }

                            await Semaphore.WaitAsync();
                            try
                            {
                                // The composition goes first and the documents second, both while
                                // Semaphore is held. A failure in the composition upload skips
                                // SendDocuments and goes to the catch.
                                await UploadComposedDocuments(message, imgProcessing, SelectedQualetoTemplate, GetMetadata(message), _documentManager, OutputSettingsCache[0], CompositionThumbnails.ToList(), GetCompositionFileNamesUpload(false, ClientSettings.SaveFormat), Guid.NewGuid());
                                await SendDocuments(message, Documents, imgProcessing);
                            }
                            finally
                            {
                                Semaphore.Release();
                            }
                            _uploadScreen.UploadFinished();
                            await _uploadScreen.WaitForCloseAsync();
                            RefreshAfterUpload();
                            Documents.Where(o => o.UploadState == ProgressState.InProgress)
                                                              .Each(d => d.UploadState = ProgressState.Completed);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Only the exception message is logged and shown; the stack trace is not kept.
                    Logger.Error(ex.Message);
                    Logger2.LogError(Application.Current.MainWindow, ex.Message, null, null);
                }
            }
            finally
            {
                // Reached on every exit inside the outer try, including each early return from
                // validation, so processing always ends once the camera check has passed.
                IsProcessing = false;
            }
        }

        /// <summary>
        /// Adds every page of each dropped document to the end of the composition, after the same
        /// camera check that the upload uses.
        /// </summary>
        public async Task DropComposition(IEnumerable<object> documents)
        {
            if (!await GetCameraSettings().CheckCameraAsync())
            {
                return;
            }

            // Without an existing composition a new collection is created. Otherwise the
            // thumbnails are added to the collection already in use.
            var compositionThumbnails = CompositionThumbnails ?? new BindableCollection<CompositionThumbnailViewModel>();
            // Page numbers continue from the current count. For example, with 4 thumbnails already
            // present, a dropped document with 3 pages gets pages 5, 6 and 7, and each keeps its
            // own 1-based index 1, 2 and 3 within the document.
            int pageNumber = compositionThumbnails.Count + 1;
            foreach (object item in documents)
            {
                // Each dropped item is cast directly to Document, so an item of any other type
                // throws InvalidCastException and the rest of the items are not added.
                var document = (Document)item;
                for (int i = 0; i < document.Thumbnails.Count; i++)
                {
                    // The thumbnail size is ThumbnailSize scaled by the current _thumbnailScale.
                    // pageNumber is incremented after each thumbnail, across all dropped
                    // documents.
                    var thumbnail = new CompositionThumbnailViewModel(document, i + 1, ThumbnailSize * _thumbnailScale, _eventAggregator, pageNumber++);
                    compositionThumbnails.Add(thumbnail);
                }
            }

            // The property is set again so that a newly created collection is stored. The event
            // then tells listeners that the composition has changed.
            CompositionThumbnails = compositionThumbnails;
            _eventAggregator.PublishOnUIThread(new CompositionChangedEvent());
        }
        #endregion
    }
}
