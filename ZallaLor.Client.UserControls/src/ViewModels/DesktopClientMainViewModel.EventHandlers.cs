/*
 * Handles events from the Caliburn.Micro aggregator on the main desktop client view model: camera
 * area captures, upload completion, window closing and file repository changes. The
 * upload-finished handler keeps four counters: documents and compositions uploading and uploaded.
 * It sets upload progress from the result and the connection, then publishes two status bar
 * updates from those counters. Repository file events keep the document manager and
 * DocumentsCollection in step with repository files. They may also push metadata configuration for
 * one file, and they always end by announcing whether any documents remain.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.Settings;
using ZallaLor.Ui.Common.Types;
using ServiceStack;
using Qualeto.ConcurrentLicense;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        /// <summary>
        /// The capture only runs when CheckCameraAsync reports true; otherwise the message's
        /// callback is never invoked, so requesters must not wait on it.
        /// </summary>
        public async void Handle(ImageProcessingEvent message)
        {
            if (await CameraSettings.CheckCameraAsync())
            {
                var updatedPath = await GetSelectedAreaTextAsync(message.IsBarcode);
                message.Callback(updatedPath);
            }
        }

        /// <summary>
        /// Same flow as the ImageProcessingEvent handler; only the message type differs.
        /// </summary>
        public async void Handle(ImageProcessingEventSelect message)
        {
            if (await CameraSettings.CheckCameraAsync())
            {
                var updatedPath = await GetSelectedAreaTextAsync(message.IsBarcode);
                message.Callback(updatedPath);
            }
        }

        /// <summary>
        /// A null _compositionThumbnailsUploading means the message is treated as a document batch,
        /// so the document and composition counters are adjusted; otherwise only the progress state
        /// can change.
        /// </summary>
        public async void Handle(UploadInBackgroundFinishedEvent message)
        {
            // With exactly one document listed and selected, it is refreshed so its new upload
            // state shows.
            if (Documents.Count == 1 && SelectedDocument != null)
            {
                RefreshSelectedDocument();
            }

            if (!_compositionThumbnailsUploading.HasValue)
            {
                // Documents still Uploading when the session ends are shown as Paused, not left
                // looking active.
                message.Documents?.Where(o => o.Status == DocumentUploadState.Uploading)
                    .Each(d => d.UploadState = ProgressState.Paused);

                RefreshUploadQueue();
                // Detaching stops this view model from receiving further updates from the finished
                // session.
                // That is the aggregator an upload made for itself and subscribed this to, never the application's.
                if (message.EventAggregator != _eventAggregator)
                    message.EventAggregator.Unsubscribe(this);
                if (message.Documents != null)
                {
                    // Every document in the batch leaves the uploading tally, but only Uploaded
                    // ones join the uploaded tally: for a batch of 5 with 3 Uploaded, uploading
                    // drops by 5 and uploaded rises by 3.
                    _documentsUploadingCount -= message.Documents.Count();
                    _documentsUploadedCount += message.Documents.Count(o => o.Status == DocumentUploadState.Uploaded);
                }
            }

            // A failed upload still frees its composition slot in the uploading count.
            if (!message.Successful)
            {
                if (!_compositionThumbnailsUploading.HasValue)
                {
                    _compositionUploadingCount -= 1;
                }

                // While disconnected, the failure is counted in the uploaded tally and the
                // matching composition shows Paused; while connected it shows Error and raises
                // IsUploadError.
                if (!IsConnected)
                {
                    if (!_compositionThumbnailsUploading.HasValue)
                    {
                        _compositionUploadedCount += 1;
                    }

                    if (message.Compositions.Contains(_compositionThumbnailsUploading.TokenGuid))
                    {
                        UploadProgress = ProgressState.Paused;
                    }
                }
                else if (message.Compositions.Contains(_compositionThumbnailsUploading.TokenGuid))
                {
                    UploadProgress = ProgressState.Error;
                    IsUploadError = true;
                }
            }

            if (!_compositionThumbnailsUploading.HasValue)
            {
                // The two status bar sections are rewritten from the current counters after every
                // counter change above.
                _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.Uploading, Strings.UploadingTitle,
                    string.Format("", _documentsUploadingCount, Strings.Documents, _compositionUploadingCount, Strings.CompositionsUploading)));
                _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.Uploaded, Strings.UploadedTitle,
                    string.Format("", _documentsUploadedCount, Strings.Documents, _compositionUploadedCount, Strings.CompositionsUploaded)));
            }
        }

        public async void Handle(UploadFinishedEvent message)
        {
            DocumentManager dm;
            Document document;

            // Without the file repository enabled, a finished upload needs no further work here.
            if (Settings.IsFileRepositoryEnabled)
            {
                // The manager carried by the message wins; the view model's own manager is the
                // fallback.
                dm = message.DocumentManager ?? _documentManager;

                // SingleOrDefault throws if two documents share the path, so paths must be unique
                // within the manager.
                document = dm.Documents.SingleOrDefault(x => x.Path == message.ViewModel.FullName);

                if (document != null)
                {
                    try
                    {
                        // The repository add runs on the thread pool; its exception resurfaces at
                        // the await, where it is logged and shown in an error dialog.
                        await Task.Run(() =>
                        {
                            if (_fileRepository != null)
                            {
                                _fileRepository.Add(document.Path, FileSource.File, false);
                            }
                        });
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex.Message);

                        DialogHelper.ShowError(DialogHelper.Owner, ex.Message, Strings.ErrorTitle, null);
                    }
                }
            }
        }

        public async void Handle(WindowClosedEvent message)
        {
            // Without a dock nothing happens, not even the licence logout below.
            if (_dock == null)
            {
                return;
            }

            // The profile name is null when no profile is selected.
            LoadDefaultLayout(CurrentProfile?.ProfileName);

            // Only concurrent licences hold a server session that needs ending.
            if (LicenseInfo.LicenseType != LicenseType.Concurrent)
            {
                return;
            }

            // The licence server logs out by user name: the authentication screen's is preferred;
            // the stored concurrent session's is used when it is null or empty.
            await ConcurrentLicenseApi.LogoutAsync(!string.IsNullOrEmpty(_authenticationScreen.UserName)
                ? _authenticationScreen.UserName
                : _concurrentSessionSettings.Username);
        }

        public async void Handle(FileRepositoryFileEvent message)
        {
            // Command availability is re-evaluated for every event type, including StateChanged.
            NotifyOfPropertyChange(() => CanClearDocuments);
            NotifyOfPropertyChange(() => CanSaveDocument);

            switch (message.EventType)
            {
                case FileRepositoryFileEvent.FileEventType.Added:
                    // Missing files and files marked Skipped are not turned into documents.
                    if (message.RepositoryFile.Exists && message.RepositoryFile.Status != DocumentUploadState.Skipped)
                    {
                        var document = _documentManager.AddDocument(message.RepositoryFile.FileName, _thumbnailScale);

                        // A document without a thumbnail (no page read) is not listed; it leaves the manager and
                        // the repository (the file stays on disk) so that adding the file again reads it afresh.
                        // The early return also skips the metadata update and the documents count event below.
                        if (document.DocumentQualityThumbnail == null)
                        {
                            _documentManager.RemoveDocument(document);
                            return;
                        }

                        // The Contains check keeps the same document from being listed twice.
                        if (!DocumentsCollection.Contains(document))
                        {
                            DocumentsCollection.Add(document);
                        }
                    }
                    break;
                case FileRepositoryFileEvent.FileEventType.Removed:
                {
                    // Removal is matched by path; a file with no listed document is ignored.
                    var document = Documents.SingleOrDefault(x => x.Path == message.RepositoryFile.FileName);

                    if (document != null)
                    {
                        _documentManager.RemoveDocument(document);
                        DocumentsCollection.Remove(document);
                    }

                    break;
                }
                case FileRepositoryFileEvent.FileEventType.StateChanged:
                    break;
            }

            // Metadata is pushed for newly imported files and for files marked to upload or
            // deleted from the device, whatever the event type.
            if ((message.EventType == FileRepositoryFileEvent.FileEventType.Added && message.RepositoryFile.Status == DocumentUploadState.Imported)
                || message.RepositoryFile.Status == DocumentUploadState.Toupload
                || message.RepositoryFile.Status == DocumentUploadState.DeletedFromDevice)
            {
                if (CurrentProfile == null)
                {
                    // Falls back to the first configured profile; indexing throws if that list is
                    // empty.
                    CurrentProfile = _profilesSettings.QualetoProfiles[0];
                }

                if (CurrentProfile != null && CurrentProfile.UploadMetadata)
                {
                    var document = Documents.SingleOrDefault(x => x.Path == message.RepositoryFile.FileName);
                    // The collection holds the matching document, or is empty when no listed
                    // document has that path.
                    var documents = new ObservableCollection<Document>();

                    if (document != null)
                    {
                        documents.Add(document);
                    }

                    await UpdateDocumentsConfigurationAsync(documents);
                }
            }

            // Listeners learn whether any documents remain after this change.
            await _eventAggregator.PublishOnUIThreadAsync(new DocumentsChangedEvent(Documents.Any()));
        }
    }
}
