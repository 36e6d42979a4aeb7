/*
 * Sends compositions and documents either to the server or to Qualeto. Each method fills a small
 * context object, runs that object's upload method on the thread pool through Task.Run, and
 * catches any exception so it can log it and show it in ExceptionMessageBox. Server uploads share
 * the _uploadScreen window and turn off the upload button first. Qualeto uploads use an
 * UploadDocumentsViewModel created for each token instead. UploadFiles runs its Qualeto upload
 * while holding Semaphore, then completes the screen and runs the after-upload handling.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Qualeto.Question;
using Caliburn.Micro;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Ui.Common.Utilities;
using ZallaLor.WebService.Json.Dto;

#pragma warning disable CA1416

namespace ZallaLor.Client.UserControls.ViewModels
{
    
    public partial class DesktopClientMainViewModel
    {
        /// <summary>
        /// Subscribes this view model to the aggregator and builds a per-token upload screen. The
        /// inner method catches its own exceptions, and it returns early when no paths are found.
        /// In both cases control still reaches the completion and after-upload calls below.
        /// </summary>
        private async Task UploadFiles(Guid token, QualetoTemplateBase SelectedQualetoTemplate, bool imgProcessing, SendToServerEvent message, List<CompositionThumbnailViewModel> CompositionThumbnailsList, JsonMetadataUploadRequest metadata, IList<string> fileNames, IOutputSettings outputSettings, DocumentManager _documentManager)
        {
            EventAggregator eventAggregator = IoC.Get<EventAggregator>();
            eventAggregator.Subscribe(this);
            UploadDocumentsViewModel _uploadScreen2 = new UploadDocumentsViewModel(eventAggregator, _webService, token);
            await Semaphore.WaitAsync();
            try
            {
                await UploadFilesMovedLambdaInMethod(SelectedQualetoTemplate.SaveFormat, imgProcessing, message, CompositionThumbnailsList, metadata, SelectedQualetoTemplate, fileNames, _uploadScreen2);
            }
            finally
            {
                // Released on every path, so a failing upload step does not block later uploads.
                Semaphore.Release();
            }
            // Runs after the semaphore is released, so screen cleanup and after-upload handling do
            // not hold up the next waiting upload.
            _uploadScreen2.CompleteAndCleanupAfterUpload();
            await HandleAfterUploadSuccessMovedLambdaInMethod(_uploadScreen2, SelectedQualetoTemplate, outputSettings, _documentManager.PdfPremiumHandler, null, false);
        }

        /// <summary>
        /// A null path list means there is nothing to send. The method then returns before the
        /// button is disabled or any window opens. In this method, only the failure path turns the
        /// button back on.
        /// </summary>
        private async Task SaveCompositionToUploadFileRepos(bool save, SaveFormat saveFormat, bool imageProcessing, SendToServerEvent message)
        {
            SaveDocumentsContext context = new SaveDocumentsContext();
            context.owner = this;
            context.message = message;
            context.fileNames = await GetDocumentPath(save, saveFormat, imageProcessing);
            if (context.fileNames == null)
            {
                return;
            }

            DisableUploadButton(value: true);
            try
            {
                // The progress window opens only for uploads that are not marked to run in the
                // background.
                if (!SelectedQualetoTemplate.UploadInBackground)
                {
                    _windowManager.ShowWindow(_uploadScreen);
                }

                // Task.Run keeps the upload off the UI thread. An exception inside it comes back
                // through the await and lands in the catch below.
                await Task.Run(context.UploadFilesToServer);
            }
            catch (Exception ex)
            {
                DisableUploadButton(value: false);
                Logger.Error(ex);
                ExceptionMessageBox.Show(IoC.Get<IWindowManager>(), ex);
            }
        }

        /// <summary>
        /// Decides whether a saved copy is kept before uploading. None always keeps it, ToFileRepos
        /// never keeps it, and ToQualetoCore asks the user.
        /// </summary>
        private async Task UploadComposition(bool imgProcessing, SendToServerEvent message)
        {
            SaveCompositionContext context = new SaveCompositionContext();
            // The flag starts as false so that ToFileRepos, which sets nothing, keeps it false.
            context.saveDocument = false;
            switch (SelectedQualetoTemplate.CompositionUpload)
            {
                case CompositionUpload.None:
                    context.saveDocument = true;
                    break;

                case CompositionUpload.ToQualetoCore:
                    // The user's answer reaches context.saveDocument only through the
                    // ApplySaveDocumentFlag callback.
                    QuestionBox.Show(IoC.Get<IWindowManager>(), SaveCompositionQuestion, context.ApplySaveDocumentFlag, null, null, SaveCompositionYesText, SaveCompositionNoText);
                    break;

                case CompositionUpload.ToFileRepos:
                    break;

                default:
                    // Any other enum value throws here, before any path lookup or upload starts.
                    throw new ArgumentOutOfRangeException();
            }

            await SaveCompositionToUploadFileRepos(context.saveDocument, SelectedQualetoTemplate.SaveFormat, imgProcessing, message);
        }

        private async Task UploadFilesMovedLambdaInMethod(SaveFormat saveFormat, bool imageProcessing, SendToServerEvent message, List<CompositionThumbnailViewModel> CompositionThumbnails, JsonMetadataUploadRequest metadata, QualetoTemplateBase SelectedQualetoTemplate, IList<string> _fileNames, UploadDocumentsViewModel _uploadScreen2)
        {
            SendToQualetoClosure context = new SendToQualetoClosure();
            context.SelectedQualetoTemplate = SelectedQualetoTemplate;
            context._uploadScreen2 = _uploadScreen2;
            context.metadata = metadata;
            context.message = message;
            // Paths are built from the thumbnails and the given file names. A null result ends the
            // method silently, with no message shown.
            context.fileNames = await GetDocumentPathForThumbnail(saveFormat, imageProcessing, CompositionThumbnails, _fileNames);
            if (context.fileNames == null)
            {
                return;
            }

            try
            {
                await Task.Run(context.UploadFilesToQualeto);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ExceptionMessageBox.Show(IoC.Get<IWindowManager>(), ex);
            }
        }

        /// <summary>
        /// Follows the same button, window and error steps as SaveCompositionToUploadFileRepos, but
        /// takes the documents directly rather than looking up file paths.
        /// </summary>
        private async Task SendDocumentsToServer(SendToServerEvent message, List<ZallaLor.Client.UserControls.Helpers.Document> documents)
        {
            SendDocumentsContext context = new SendDocumentsContext();
            context.owner = this;
            context.message = message;
            context.documents = documents;
            DisableUploadButton(value: true);
            try
            {
                if (!SelectedQualetoTemplate.UploadInBackground)
                {
                    _windowManager.ShowWindow(_uploadScreen);
                }

                await Task.Run(context.UploadDocuments);
            }
            catch (Exception ex)
            {
                DisableUploadButton(value: false);
                Logger.Error(ex);
                ExceptionMessageBox.Show(IoC.Get<IWindowManager>(), ex);
            }
        }

        /// <summary>
        /// Static, so it uses only its arguments. The context object carries them to the
        /// thread-pool call, and failures are logged and shown rather than rethrown.
        /// </summary>
        private static async Task SendDocumentsToQualeto(QualetoTemplateBase SelectedQualetoTemplate, List<ZallaLor.Client.UserControls.Helpers.Document> documents, UploadDocumentsViewModel _uploadScreen2, JsonMetadataUploadRequest metadata, SendToServerEvent message)
        {
            DisplayUploadContext context = new DisplayUploadContext();
            context.SelectedQualetoTemplate = SelectedQualetoTemplate;
            context.documents = documents;
            context._uploadScreen2 = _uploadScreen2;
            context.metadata = metadata;
            context.message = message;
            try
            {
                await Task.Run(context.UploadDocumentsToQualeto);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                ExceptionMessageBox.Show(IoC.Get<IWindowManager>(), ex);
            }
        }
    }
}
