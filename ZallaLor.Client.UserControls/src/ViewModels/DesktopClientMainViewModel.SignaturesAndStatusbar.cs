/*
 * Loads, captures and clears the three saved images (signature, initials and stamp) whose paths
 * come from the reuse settings, and exposes the guards, collections and state flags that the main
 * view binds to. Setting SelectedDocument drives most of the flow: it moves the image-added
 * subscription to the new document, swaps the thumbnails, refreshes the provider and layout, and
 * publishes page and upload status through the event aggregator. While scanning, each image-added
 * event selects the newest thumbnail and advances the load bar. The busy and scanning setters
 * notify listeners and ask ScreenLayoutService to reload the layout.
 */
using NLog;
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.WebService.Json.Dto;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using ZallaLor.Client.Networking;
using ZallaLor.Client.UserControls.Views.Toolbox;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Ui.Common.Types;
using ZallaLor.Ui.Common.Virtualization.Providers.Helpers;
using Telerik.Windows.Controls;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        #region Public Methods

        /// <summary>
        /// Handles signature, initials and stamp with the same three cases. If the file exists and
        /// no image is held, the image is loaded and marked captured. If the file is missing, the
        /// image is cleared and marked not captured. If the file exists and an image is already
        /// held, nothing changes, so calling this repeatedly does not reload images that are
        /// already in memory.
        /// </summary>
        private void LoadSignatures()
        {
            if (File.Exists(DesktopClientApplicationReuseSettings.SignatureImageFilename) &&
                Signature == null)
            {

                SignatureNotCaptured = false;
                CaptureSignatureText = DesktopClientMainPage.CapturedSignature;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (var inputStream = new FileStream(DesktopClientApplicationReuseSettings.SignatureImageFilename,
                               FileMode.Open,
                               FileAccess.Read))
                    {
                        // The file is copied into memory so the FileStream closes here and the
                        // bitmap never keeps the file open.
                        inputStream.CopyTo(ms);
                    }

                    var image = new BitmapImage();
                    image.BeginInit();
                    // OnLoad makes EndInit decode the whole stream at once, so the image stays
                    // usable after the MemoryStream is disposed at the end of the using block.
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = ms;
                    image.EndInit();

                    Signature = image;
                }
            }
            else if (!File.Exists(DesktopClientApplicationReuseSettings.SignatureImageFilename))
            {
                SignatureNotCaptured = true;
                CaptureSignatureText = DesktopClientMainPage.CaptureSignature;

                Signature = null;
            }

            // Same pattern as the signature block, using the initials file and properties.
            if (File.Exists(DesktopClientApplicationReuseSettings.InitialsImageFilename) &&
                Initials == null)
            {
                InitialsNotCaptured = false;
                CaptureInitialText = DesktopClientMainPage.CapturedInitial;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (var inputStream = new FileStream(DesktopClientApplicationReuseSettings.InitialsImageFilename,
                               FileMode.Open,
                               FileAccess.Read))
                    {
                        inputStream.CopyTo(ms);
                    }

                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = ms;
                    image.EndInit();

                    Initials = image;
                }
            }
            else if (!File.Exists(DesktopClientApplicationReuseSettings.InitialsImageFilename))
            {

                InitialsNotCaptured = true;
                CaptureInitialText = DesktopClientMainPage.CaptureInitial;

                Initials = null;
            }

            // Same pattern again, for the stamp file and properties.
            if (File.Exists(DesktopClientApplicationReuseSettings.StampImageFilename) && Stamp == null)
            {
                StampNotCaptured = false;
                CaptureStampText = DesktopClientMainPage.CapturedStamp;
                using (MemoryStream ms = new MemoryStream())
                {
                    using (var inputStream = new FileStream(DesktopClientApplicationReuseSettings.StampImageFilename,
                               FileMode.Open,
                               FileAccess.Read))
                    {
                        inputStream.CopyTo(ms);
                    }

                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = ms;
                    image.EndInit();

                    Stamp = image;
                }
            }
            else if (!File.Exists(DesktopClientApplicationReuseSettings.StampImageFilename))
            {
                StampNotCaptured = true;
                CaptureStampText = DesktopClientMainPage.CaptureStamp;

                Stamp = null;
            }
        }

        /// <summary>
        /// Toggles the signature. With no image held, the signing screen is opened for the
        /// signature file; with an image held, it is discarded and its file deleted.
        /// </summary>
        private void CaptureSignature(object o)
        {
            if (Signature == null)
            {
                // SigningView is pointed at the signature file before the signing screen is
                // resolved from IoC and shown.
                SigningView.Filepath = DesktopClientApplicationReuseSettings.SignatureImageFilename;
                var window = IoC.Get<ISigningScreen>();

                _windowManager.ShowWindow(window);
            }
            else
            {
                // Signature becomes null before the file is deleted. An exception from any step
                // ends the block silently and skips the updates that follow it.
                try
                {
                    // The stream returned by BitmapToStream, when not null, is disposed
                    // immediately.
                    var image = Signature.BitmapToStream();
                    image?.Dispose();
                    Signature = null;
                    SigningHelper.DeleteSignature(DesktopClientApplicationReuseSettings.SignatureImageFilename);
                    CaptureSignatureText = DesktopClientMainPage.CaptureSignature;
                    SignatureNotCaptured = true;
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Same toggle as CaptureSignature, but using the initials file and properties.
        /// </summary>
        private void CaptureInitials(object o)
        {
            if (Initials == null)
            {
                SigningView.Filepath = DesktopClientApplicationReuseSettings.InitialsImageFilename;
                var window = IoC.Get<ISigningScreen>();

                _windowManager.ShowWindow(window);
            }
            else
            {
                try
                {
                    var image = Initials.BitmapToStream();
                    image?.Dispose();
                    Initials = null;
                    SigningHelper.DeleteSignature(DesktopClientApplicationReuseSettings.InitialsImageFilename);
                    CaptureInitialText = DesktopClientMainPage.CaptureInitial;
                    InitialsNotCaptured = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same toggle as CaptureSignature, but using the stamp file and properties.
        /// </summary>
        private void CaptureStamp(object o)
        {
            if (Stamp == null)
            {
                SigningView.Filepath = DesktopClientApplicationReuseSettings.StampImageFilename;
                var window = IoC.Get<ISigningScreen>();

                _windowManager.ShowWindow(window);
            }
            else
            {
                try
                {
                    var image = Stamp.BitmapToStream();
                    image?.Dispose();
                    Stamp = null;
                    SigningHelper.DeleteSignature(DesktopClientApplicationReuseSettings.StampImageFilename);

                    CaptureStampText = DesktopClientMainPage.CaptureStamp;
                    StampNotCaptured = true;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Empties the composition provider's children, doing nothing if the collection is null. It
        /// then notifies SelectedCompositionThumbnail so bindings read it again.
        /// </summary>
        public void ResetToolbox(object obj)
        {
            var composition = CompositionProvider.Children;
            composition?.Clear();

            NotifyOfPropertyChange(()=>SelectedCompositionThumbnail);
        }
        #endregion

        #region PublicVariables

        /// <summary>
        /// True only when not scanning, not busy, and at least one document is loaded. A null
        /// Documents yields false.
        /// </summary>
        public bool CanClearDocuments =>
            !IsScanning && !IsBusy && Documents != null &&
            Documents
                .Any();

        public bool CanSaveDocument =>
            !IsBusy && Documents
                .Any() && IsScanning == false;

        /// <summary>
        /// Based on the selected documents collection, not on Documents.
        /// </summary>
        public bool CanRemoveDocuments =>
            !IsScanning && !IsBusy &&
            SelectedDocuments.Any();

        /// <summary>
        /// A null or empty composition thumbnail collection disables saving.
        /// </summary>
        public bool CanSaveCompositionDocument =>
            !IsScanning && !IsBusy && CompositionThumbnails != null && CompositionThumbnails.Count > 0;

        public IQuestionsScreen Questions
        {
            get => _questions;
            private set
            {
                _questions = value;
                NotifyOfPropertyChange(() => Questions);
            }
        }

        public bool ShowComposition
        {
            get => _showComposition;
            set
            {
                _showComposition = value;
                NotifyOfPropertyChange(() => ShowComposition);
            }
        }

        public string PreviewCaption
        {
            get => _previewCaption;
            set
            {
                _previewCaption = value;
                NotifyOfPropertyChange(() => PreviewCaption);
            }
        }

        public BindableCollection<ThumbnailViewModel> Thumbnails
        {
            get => _thumbnails;
            private set
            {
                _thumbnails = value;
                NotifyOfPropertyChange(() => Thumbnails);
            }
        }

        /// <summary>
        /// Has no backing field of its own. The CompositionThumbnailsUploadingList setter raises
        /// its change notification instead.
        /// </summary>
        public bool CompositionUploadingInBackground =>
            _qualetoTemplatesSettings.ShowDocumentsUploadingScreen && CompositionThumbnailsUploadingList.Count > 0;


        public List<CompositionThumbnailViewModel> CompositionThumbnailsUploadingList
        {
            get => _compositionThumbnailsUploading.CompositionThumbnailsList;
            set
            {
                _compositionThumbnailsUploading.CompositionThumbnailsList = value;
                //just tell the poor binder we might be affect this one
                NotifyOfPropertyChange(() => CompositionUploadingInBackground);
            }
        }

        /// <summary>
        /// CompositionUploadingCanRevert is derived from this state, so it is notified alongside
        /// it.
        /// </summary>
        public ProgressState CompositionUploadingState
        {
            get => _compositionThumbnailsUploading.UploadState;
            set
            {
                _compositionThumbnailsUploading.UploadState = value;
                NotifyOfPropertyChange();
                NotifyOfPropertyChange(() => CompositionUploadingCanRevert); ;
            }
        }

        /// <summary>
        /// Relies on the numeric order of ProgressState. Any state whose value is above Creating
        /// allows revert, except UploadDone; Creating itself and every state before it give false.
        /// </summary>
        public bool CompositionUploadingCanRevert =>
            CompositionUploadingState != ProgressState.UploadDone &&
            (int)CompositionUploadingState > (int)ProgressState.Creating;

        public bool CompositionUploadingCanRetry
        {
            get => _compositionThumbnailsUploading.CanRetry;
            set
            {
                _compositionThumbnailsUploading.CanRetry = value;
                NotifyOfPropertyChange();
            }
        }

        /// <summary>
        /// The setter raises no property change. After the new collection is stored, it has
        /// InitializeThumbnailNumbers number its items.
        /// </summary>
        public BindableCollection<CompositionThumbnailViewModel> CompositionThumbnails
        {
            get => _compositionThumbnails;
            private set
            {
                _compositionThumbnails = value;
                DocumentCompositionManager.InitializeThumbnailNumbers(this);
            }
        }

        public BindableCollection<Document> Documents
        {
            get => _documents;
            private set
            {
                _documents = value;
                NotifyOfPropertyChange(() => Documents);
            }
        }

        /// <summary>
        /// These three properties return the same backing collections every time. Callers change
        /// them in place, as the image-added handler does with SelectedThumbnails.
        /// </summary>
        public BindableCollection<Document> SelectedDocuments => _allDocuments;

        public BindableCollection<ThumbnailViewModel> SelectedThumbnails => _allThumbnails;

        public BindableCollection<CompositionThumbnailViewModel> SelectedCompositionThumbnails =>
            _allCompositionThumbnails;

        /// <summary>
        /// Ignored while busy or when the same document is set again. Otherwise the order is:
        /// resubscribe, clear selection, swap thumbnails, rescale if needed, refresh, update the
        /// status bar, notify, and reload the layout.
        /// </summary>
        public Document SelectedDocument
        {
            get => _selectedDocument;
            set
            {
                if (IsBusy)
                {
                    return;
                }
                if (_selectedDocument == value)
                {
                    return;
                }

                // The old document is unsubscribed so that only the shown document's new images
                // reach the handler.
                if (_selectedDocument != null)
                {
                    _selectedDocument.ImageCacheProvider.ImageAddedEvent -= ImageCacheProviderOnImageAddedEvent;
                }

                _selectedDocument = value;
                _selectedDocument?.ClearSelection();

                if (_selectedDocument != null)
                {
                    _selectedDocument.ImageCacheProvider.ImageAddedEvent += ImageCacheProviderOnImageAddedEvent;
                }

                UpdateScreenSettings(this, 0);
                // Composition-control documents keep the current Thumbnails. Setting null also
                // takes this branch, because null is not CompositionControl, so Thumbnails becomes
                // null.
                if (_selectedDocument?.DocumentSource != DocumentSource.CompositionControl)
                {
                    Thumbnails = _selectedDocument?.Thumbnails;
                }

                // The scale is inferred from the first thumbnail's width in steps of 196. For
                // example, width 392 gives 392/196 - 1 = 1. If ThumbnailScale is 2, the document
                // is rescaled; if it is 1, nothing is done.
                if (Thumbnails != null && Thumbnails.Count > 0 &&
                    (int)(Thumbnails[0].Width / 196.0) - 1 !=
                    ThumbnailScale)
                {
                    DocumentUserSettings.ThumbnailScale(SelectedDocument, _thumbnailScale);
                }
                RefreshProvider(this);

                // With no document, the status bar gets a null name and a page count of 0.
                string documentName = null;
                if (_selectedDocument != null)
                {
                    documentName = _selectedDocument.FileName;
                }

                var pageCount = 0;
                if (_selectedDocument != null)
                {
                    pageCount = _selectedDocument.PageCount;
                }

                SetStatusBarPageCount(documentName, pageCount);

                // The upload sections are reset only when neither document nor composition uploads
                // are counted as running.
                if (_documentsUploadingCount <= 0 && _compositionUploadingCount <= 0)
                {
                    ClearStatusbarUploadStatus();
                }

                NotifyOfPropertyChange(() => SelectedDocument);
                // SelectedDocuments is notified too, since bindings on the selection depend on the
                // current document.
                NotifyOfPropertyChange(() => SelectedDocuments);
                ScreenLayoutService.OverwriteReload(this);
            }
        }

        /// <summary>
        /// Acts only while scanning. It makes the last thumbnail the single selection, advances the
        /// load bar, and points the file repository at the scan file. For example, page 3 of a
        /// document reporting 5 pages gives 60%. Page 6 with 5 reported gives 6*100/6, which is
        /// 100%, because a scanned page counts as the last page so far.
        /// </summary>
        private void ImageCacheProviderOnImageAddedEvent(object sender, BitmapImageEventArgs e)
        {
            try
            {                
                if (!IsScanning)
                {
                    return;
                }

                var thumbnail = Thumbnails?.LastOrDefault();
                if (thumbnail == null)
                {
                    return;
                }

                // Every thumbnail is deselected first, so only the newest page stays selected.
                foreach (var selectedThumbnail in Thumbnails)
                {
                    selectedThumbnail.IsSelected = false;
                }

                SelectedThumbnails.Clear();

                thumbnail.IsSelected = true;
                SelectedThumbnails.Add(thumbnail);

                // The page's share of the pages its document reports (a scanned page is the last one so far).
                UpdateLoadBar(e.PageNumber * 100.0 / Math.Max(e.PageNumber, _selectedDocument?.ImageCacheProvider?.PageCount ?? 0));

                // The scan file name is built from the temp folder, the scan resource folder and
                // the file name of the thumbnail's document.
                FileRepositoryService.SetNetworkFolderFileName(this,
                    Path.Combine(Path.GetTempPath(), ResourceType.FileRepositoryScanFile.ToStringValue(),
                        Path.GetFileName(thumbnail.Document.Path)));

                UpdateScreenSettings(this, e.PageNumber);
            }
            catch (Exception ex)
            {
                // Errors are only logged by message; the scan continues.
                Logger.Error(ex.Message);
            }
        }

        /// <summary>
        /// Selects the first thumbnail, adding it to SelectedThumbnails without clearing it first.
        /// With no thumbnails, ThumbnailService adds the first one instead.
        /// </summary>
        private void LoadFirstPage()
        {
            var thumbnail = Thumbnails?.FirstOrDefault();

            if (thumbnail != null)
            {
                thumbnail.IsSelected = true;
                SelectedThumbnails.Add(thumbnail);
            }
            else
            {
                ThumbnailService.AddFirstThumbnail(this);
            }
        }

        /// <summary>
        /// Puts both upload sections back to their idle messages.
        /// </summary>
        private void ClearStatusbarUploadStatus()
        {
            _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.Uploading, Properties.Resources.UploadStatusTitle, StatusbarMessage.WaitingForOperation));
            _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.Uploaded, Properties.Resources.UploadStatusTitle, StatusbarMessage.NoItemsForUploading));
        }

        /// <summary>
        /// Publishes the document name and page count to their separate status bar sections; the
        /// count is sent as text.
        /// </summary>
        private void SetStatusBarPageCount(string documentName, int pageCount)
        {
            _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.DocumentName, DesktopClientMainPage.PageCount, documentName));
            _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.PageCount, DesktopClientMainPage.StatusBarPages, $"{pageCount}"));
        }
        #endregion

        #region INotifyPropertyChange

        /// <summary>
        /// The document's thumbnails are reloaded at the new scale before the services are updated.
        /// ThumbnailWidth and ThumbnailHeight are notified because they follow the scale.
        /// </summary>
        public int ThumbnailScale
        {
            get => _thumbnailScale;
            set
            {
                _thumbnailScale = value;
                SelectedDocument?.ReloadThumbnails(_thumbnailScale);
                ThumbnailScaleHelper.UpdateServicesScale(this);
                NotifyOfPropertyChange(() => ThumbnailScale);
                NotifyOfPropertyChange(() => ThumbnailWidth);
                NotifyOfPropertyChange(() => ThumbnailHeight);
            }
        }

        /// <summary>
        /// The index is zero-based while the scale starts at 1, so index 0 sets scale 1. Only
        /// ThumbnailScale raises change notifications.
        /// </summary>
        public int ThumbnailSizeIndex
        {
            get => _thumbnailSizeIndex;
            set
            {
                _thumbnailSizeIndex = value;
                ThumbnailScale = _thumbnailSizeIndex + 1;
            }
        }

        public double ScaleFactor
        {
            get => _scaleFactor;
            set
            {
                _scaleFactor = value;
                NotifyOfPropertyChange(() => ScaleFactor);
            }
        }

        /// <summary>
        /// Wraps the page counter without raising any change notification.
        /// </summary>
        public int TempPageNumber
        {
            get => _pageCounter;
            set => _pageCounter = value;
        }

        /// <summary>
        /// PageVisible is notified together with PageNumber because it depends on it.
        /// </summary>
        public int PageNumber
        {
            get => _pageNumber;
            private set
            {
                _pageNumber = value;
                NotifyOfPropertyChange(() => PageNumber);
                NotifyOfPropertyChange(() => PageVisible);
            }
        }

        /// <summary>
        /// Every assignment publishes IsBusyEvent and reloads the layout, even when the value is
        /// unchanged. While this is true, SelectedDocument ignores new values.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                _eventAggregator.PublishOnUIThread(new IsBusyEvent(_isBusy));
                NotifyOfPropertyChange(() => IsBusy);
                ScreenLayoutService.OverwriteReload(this);
            }
        }

        /// <summary>
        /// Publishes the composition busy state to other listeners on every assignment.
        /// </summary>
        public bool IsCompositionBusy
        {
            get => _isCompositionBusy;
            set
            {
                _isCompositionBusy = value;
                _eventAggregator.PublishOnUIThread(new CompositionBusyStateChangedEvent(_isCompositionBusy));
                NotifyOfPropertyChange(() => IsCompositionBusy);
            }
        }

        /// <summary>
        /// The Can* guards and the image-added handler read this flag; each assignment reloads the
        /// layout.
        /// </summary>
        public bool IsScanning
        {
            get => _isScanning;
            set
            {
                _isScanning = value;
                NotifyOfPropertyChange(() => IsScanning);
                ScreenLayoutService.OverwriteReload(this);
            }
        }

        /// <summary>
        /// Holds the text shown while the composition is busy.
        /// </summary>
        public string IsCompositionBusyContent
        {
            get => _isCompositionBusyContent;
            set
            {
                _isCompositionBusyContent = value;
                NotifyOfPropertyChange(() => IsCompositionBusyContent);
            }
        }
        #endregion
    }
}
