/*
 * Handles the main view's PDF export, the selection of document and composition thumbnails, TWAIN
 * scanning and the composition preview. A selection change in either thumbnail collection clears
 * the selection in the other one, marks the new items as selected, picks the extraction or move
 * tool from the number of selected compositions, and rebuilds the preview. A scan writes to a
 * temporary .tif file and adds the result as a document and thumbnail, optionally appending it to
 * the current document. It then queues the scan for upload, and any exception removes the
 * temporary file and its document again. The preview is drawn from the last selected composition,
 * and the same step also sets SelectedCompositionThumbnail and the status bar.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using NLog;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Properties;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        /// <summary>
        /// An async void method gives its caller no Task to observe, so exceptions from ExportAsync
        /// are caught and logged here instead of escaping.
        /// </summary>
        private async void ExportDocuments()
        {
            try
            {
                await this.ExportAsync(SaveFormat.Pdf);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
                Logger2.LogError("", ex.Message, null, null);
            }
        }

        #region Event Handlers

        /// <summary>
        /// Handles the selection changes of the thumbnail collections.
        /// </summary>
        /// <param name="isComposition">Whether the changed selection belongs to the compositions.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private async Task ThumbnailViewModelsCollection_OnSelectionChanged(bool isComposition, NotifyCollectionChangedEventArgs e)
        {
            // Only the first new item is checked; if it has no document or is a separator, the
            // whole change is ignored, including any removed items.
            if (isComposition && e.NewItems != null)
            {
                var document = ((CompositionThumbnailViewModel)e.NewItems[0]).Document;
                if (document == null || document.DocType == DocType.Separator)
                    return;
            }

            if (!isComposition && e.NewItems != null)
            {
                var document = ((ThumbnailViewModel)e.NewItems[0]).Document;
                if (document == null || document.DocType == DocType.Separator)
                    return;
            }

            var previewChanged = false;

            if (e.NewItems != null)
            {
                ThumbnailViewModelBase last = null;

                // Selecting in one collection clears the selection in the other, so selected
                // thumbnails exist in only one collection at a time.
                if (isComposition)
                {
                    if (this.ThumbnailViewModels != null)
                    {
                        foreach (var thumbnail in this.ThumbnailViewModels.Where(r => r.IsSelected))
                        {
                            thumbnail.IsSelected = false;
                        }

                        if (this.SelectedThumbnailViewModels != null && this.SelectedThumbnailViewModels.Count != 0)
                        {
                            this.SelectedThumbnailViewModels.Clear();
                        }
                    }
                }
                else if (this.CompositionThumbnailViewModels != null)
                {
                    this.SelectedCompositionThumbnail = null;
                    foreach (var thumbnail in this.CompositionThumbnailViewModels.Where(r => r.IsSelected))
                    {
                        thumbnail.IsSelected = false;
                    }

                    this.SelectedCompositionThumbnailViewModels.Clear();
                }

                // Every new item is marked selected; last ends as the final one, and
                // SelectedCompositionThumbnail as the final composition among them.
                foreach (var item in e.NewItems.OfType<ThumbnailViewModelBase>())
                {
                    item.IsSelected = true;
                    last = item;

                    var composition = last as CompositionThumbnailViewModel;
                    if (composition != null)
                    {
                        this.SelectedCompositionThumbnail = composition;
                    }
                }

                if (last != null)
                {
                    // Document thumbnails load their preview on the thread pool here, while
                    // composition previews are built by UpdatePreviewImage further down.
                    if (!isComposition)
                    {
                        this.SelectedCompositionThumbnail = null;
                        await Task.Run(() => this.LoadPreviewImage(last));
                    }

                    // Remembered for later preview handling.
                    this._lastPreviewImageVm = last;
                }

                // With no selected compositions the extraction tool is used, with exactly one the
                // move tool; two or more leave the tool unchanged.
                if (this.SelectedCompositionThumbnailViewModels != null && this.SelectedCompositionThumbnailViewModels.Count == 0)
                {
                    this.ActivateExtractionTool();
                }
                else if ((this.SelectedCompositionThumbnailViewModels != null) && (this.SelectedCompositionThumbnailViewModels.Count >= 1) && (this.SelectedCompositionThumbnailViewModels != null) && this.SelectedCompositionThumbnailViewModels.Count == 1)
                {
                    this.ActivateMoveTool();
                }
            }

            // Removed items are deselected; if exactly one composition is still selected, the
            // preview is rebuilt and previewChanged keeps the step below from rendering it a
            // second time.
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems.OfType<ThumbnailViewModelBase>())
                {
                    item.IsSelected = false;
                }

                if (this.SelectedCompositionThumbnailViewModels != null && this.SelectedCompositionThumbnailViewModels.Count == 1)
                {
                    // A remaining composition without pages is cleared as the selected composition
                    // before the preview is refreshed.
                    if (this.SelectedCompositionThumbnailViewModels[0].Pages.Count == 0)
                    {
                        this.SelectedCompositionThumbnail = null;
                    }

                    await Task.Run(this.UpdatePreviewImage);
                    previewChanged = true;
                }
            }

            // Runs after both additions and removals, so a single remaining composition always
            // becomes SelectedCompositionThumbnail and gets the move tool.
            if (this.SelectedCompositionThumbnailViewModels != null && this.SelectedCompositionThumbnailViewModels.Count == 1)
            {
                this.ActivateMoveTool();
                this.SelectedCompositionThumbnail = this.SelectedCompositionThumbnailViewModels[0];

                if (!previewChanged)
                {
                    await Task.Run(this.UpdatePreviewImage);
                }
            }

            // Raised on every path that passes the separator checks, even when nothing was added
            // or removed.
            this.NotifyCompositionThumbnailsChanged();
        }
        #endregion

        private async Task StartScan(string scanProfile)
        {
            // Without output permission the method returns before any scanner is created or any
            // file is written.
            if (false == await DesktopClientSecurityChecker.CheckOutputPermission(this))
            {
                return;
            }

            string fileName = null;

            try
            {
                // The TWAIN wrapper is created on first use and then reused for later scans.
                if (this._twain == null)
                {
                    this._twain = new Twain(this._eventAggregator, this._inputSettings);
                }

                // Assigned before scanning so that the catch block knows which temporary file and
                // document to remove.
                fileName = TempFileCollection.GetTempFile(".tif");
                this.IsScanning = true;
                // The blocking TWAIN session runs on the thread pool; IsScanning stays true until
                // the file has been checked.
                await Task.Run(() => this._twain.StartTwain(fileName, scanProfile));

                var scanned = this._twain.IsScanned(fileName);
                this.IsScanning = false;

                if (scanned)
                {
                    if (this.DocumentManager != null)
                    {
                        // When merging is allowed, the scan is still added as its own document and
                        // thumbnail first, then appended to the current document.
                        if (this.DocumentManager.CanMerge)
                        {
                            var documents = new List<Document> { this._documentManager.AddDocument(fileName, FileSource.Scanned, true, this._thumbnailScale) };

                            this.AddThumbnailViewModel(documents[0]);
                            await this.AppendScanToDocument(documents);
                        }
                        else
                        {
                            this.AddThumbnailViewModel(this._documentManager.AddDocument(fileName, FileSource.Scanned, true, this._thumbnailScale));
                        }
                    }

                    // The device error is checked only after the document has been added, so the
                    // exception sends control to the catch block, which removes that document
                    // again.
                    if (this._twain.HasDeviceError)
                    {
                        throw new ScanningException(EventLogMessages.ScanningFailed);
                    }
                    else
                    {
                        // A missing output file is logged but raises no exception, and the upload
                        // is skipped.
                        if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                        {
                            Logger2.LogError(Resources.LogFiles, EventLogMessages.Twain_ReturnedNoFile, IoC.Get<IEventAggregator>(), null);
                        }
                        else
                        {
                            this.UploadingDocument = false;
                            // The upload is queued with the active profile, whether that profile's
                            // last page has been reached, and the value 1.
                            await this.AddToUploadManager(this.ActiveScanProfile, this.CheckIfLastPage(this.ActiveScanProfile), 1);
                        }
                    }
                }
                else
                {
                    Logger2.LogError(Resources.LogFiles, EventLogMessages.ScanningFailed, IoC.Get<IEventAggregator>(), null);
                }
            }
            catch (Exception ex)
            {
                // Cleanup runs only if a temporary name was issued; the document is looked up by
                // its path because it may not have been added yet.
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (File.Exists(fileName))
                    {
                        DesktopClientFileHandler.RemoveTemporaryFile(fileName);
                    }

                    var document = this._documentManager.Documents.SingleOrDefault(dc => dc.Path == fileName);
                    this._documentManager.RemoveDocument(document);
                    this.Documents.Remove(document);
                }

                // Completion is signalled and IsScanning reset here, since the exception may have
                // occurred before either happened in the try block.
                this.OnImageProcessingCompleted();
                this.IsScanning = false;
                Logger.Error(ex.Message);
                Logger2.LogError(Resources.LogFiles, ex.Message, IoC.Get<IEventAggregator>(), null);
                await this._eventAggregator.PublishOnUIThreadAsync(new ThumbnailViewModelCountEvent(false));
            }
        }

        private async void ClearCompositions()
        {
            if (this.CompositionThumbnailViewModels != null)
            {
                // Runs on the UI thread, and only thumbnails in the Loaded state unload their
                // image before the layout is reset.
                this.OnUIThread(() =>
                {
                    foreach (var thumbnail in this.CompositionThumbnailViewModels.Where(t => t.State == ThumbnailState.Loaded))
                    {
                        thumbnail.UnloadImage();
                    }

                    this.ResetCompositionLayout();
                    this.NotifyCompositionThumbnailsChanged();
                });
            }
        }

        #region UpdatePreviewImage

        /// <summary>
        /// Updates the preview image.
        /// </summary>
        private async Task UpdatePreviewImage()
        {
            // With no selected composition nothing changes: the preview, the selected composition
            // and the status bar keep their current values.
            if (this.SelectedCompositionThumbnailViewModels == null || this.SelectedCompositionThumbnailViewModels.Count <= 0)
            {
                return;
            }

            // Of several selected compositions, only the last one drives the preview.
            CompositionThumbnailViewModel last = this.SelectedCompositionThumbnailViewModels.LastOrDefault();

            if (last?.Document != null)
            {
                // The page bitmap is rotated and flipped into a second bitmap; the using blocks
                // dispose of both once the copy below has been drawn.
                using (System.Drawing.Bitmap bitmap = await last.Document.GetBitmapImageAsync(last.PageNumber))
                using (System.Drawing.Bitmap edited = bitmap.RotateFlipImage(last.Rotation, last.FlipX))
                {
                    // The copy keeps the pixel size but uses 32bpp ARGB, and its resolution is
                    // capped at 96 DPI: a 300 DPI scan becomes 96, a 72 DPI one stays 72.
                    System.Drawing.Bitmap image = new System.Drawing.Bitmap(edited.Width, edited.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    float scaleWidth = edited.HorizontalResolution > 96 ? 96 : edited.HorizontalResolution;
                    float scaleHeight = edited.VerticalResolution > 96 ? 96 : edited.VerticalResolution;
                    image.SetResolution(scaleWidth, scaleHeight);
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(image))
                    {
                        g.DrawImage(edited, new System.Drawing.Rectangle(0, 0, edited.Width, edited.Height));
                    }

                    // Rotation is reduced modulo 360, so 450 becomes 90. PreviewImage receives a
                    // clone, which lets the local image be disposed of straight afterwards.
                    this.SetPreviewImage(last.Rotation % 360, true, image);
                    this.PreviewImage = (System.Drawing.Bitmap)image.Clone();

                    if (image != null)
                    {
                        image.Dispose();
                    }
                }
            }
            else
            {
                // A selected composition without a document shows the placeholder image.
                this.PreviewImage = this.NoDocumentImage;
            }

            // Set even when the preview is only the placeholder, so the properties panel follows
            // the last selected composition.
            this.SelectedCompositionThumbnail = last;
            this.UpdateThumbnailProperties(last);

            if (last != null)
            {
                this.RefreshStatusBar(last.PageNumber);
            }
        }
        #endregion
    }
}
