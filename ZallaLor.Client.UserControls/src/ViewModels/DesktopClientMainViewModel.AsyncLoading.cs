/*
 * Loads page images into the preview pane and reads text from a selected area of a page, as
 * asynchronous helpers on the main view model. Adding thumbnails builds numbered composition
 * entries and then publishes a change event. Previewing a thumbnail calls an edited-page or
 * plain-page loader, then records the selected composition index and the last preview. Text
 * extraction loads one selected page and converts the drag rectangle from preview scale to page
 * pixels. It passes the whole page or a cropped clone to a worker on the thread pool and reads the
 * result from task completion sources.
 */
#nullable enable
#pragma warning disable VSTHRD100
using Caliburn.Micro;
using ZallaLor.Client.Common;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Views;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading.Tasks;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        /// <summary>
        /// Returns without changing anything when the camera check fails. Otherwise it uses the
        /// current composition list, or a new list if none is set, and appends one entry per
        /// thumbnail. The foreach casts every item to ThumbnailViewModel, so any other object in
        /// the sequence throws InvalidCastException.
        /// </summary>
        private async Task AddToCompositionAsync(IEnumerable<object> thumbnails)
        {
            if (!await BoolTaskFactory.CheckCameraAsync(CameraSettingsProvider.GetCameraSettings(this)))
            {
                return;
            }

            BindableCollection<CompositionThumbnailViewModel> compositionThumbnails =
                CompositionDocumentSource.GetCompositionThumbnails(this) ?? CompositionThumbnailListFactory.Create();
            // Numbering continues from the current page count: if the count read is 3, two added
            // thumbnails get indices 4 and 5.
            int index = CompositionPageCounter.GetCount(compositionThumbnails) + 1;

            foreach (ThumbnailViewModel thumbnail in thumbnails)
            {
                // Each entry's size is EmbeddedData.GetInt(47) multiplied by the current
                // _thumbnailScale, so a change of scale affects only entries created afterwards.
                CompositionThumbnailViewModel compositionThumbnail = new CompositionThumbnailViewModel(
                    ThumbnailPageReader.GetDocument(thumbnail),
                    PageNumberReader.GetPageNumber(thumbnail),
                    EmbeddedData.GetInt(47) * _thumbnailScale,
                    _eventAggregator,
                    index++);
                compositionThumbnails.Add(compositionThumbnail);
            }

            // The list is written back and only then is the change event published, so subscribers
            // see the appended entries.
            CompositionThumbnailsWriter.SetCompositionThumbnails(this, compositionThumbnails);
            EventPublisher.Publish(_eventAggregator, CompositionChangedEventFactory.Create());
        }

        /// <summary>
        /// Returns the empty string when nothing is selected, the page yields no bitmap, the area
        /// is too small, or the worker reports failure. Selected thumbnails take priority, and the
        /// last of them is used. Otherwise the first selected composition thumbnail is used.
        /// </summary>
        private async Task<string> GetSelectedAreaTextAsync(bool isBarcode)
        {
            ImageContext imageContext = new ImageContext();
            imageContext.Owner = this;
            string text = string.Empty;

            if (SelectedThumbnailsSource.GetSelectedThumbnails(this) == null
                && SelectedCompositionThumbnailsSource.GetSelectedCompositionThumbnails(this) == null)
            {
                return string.Empty;
            }

            Bitmap? image = null;
            if (SelectedThumbnailsSource.GetSelectedThumbnails(this) != null
                && ThumbnailsCountReader.GetCount(SelectedThumbnailsSource.GetSelectedThumbnails(this)) > 0)
            {
                ThumbnailViewModel lastSelected = SelectedThumbnailsSource.GetSelectedThumbnails(this).LastOrDefault();
                image = await (lastSelected == null
                    ? null
                    : PageBitmapLoader.LoadPageAsync(
                        DocumentRendererFactory.Create(ThumbnailDocumentReader.GetDocument(lastSelected)),
                        PageNumberReader.GetPageNumber(SelectedThumbnailsSource.GetSelectedThumbnails(this).LastOrDefault()),
                        true));
            }
            else if (CompositionPageCounter.GetCount(SelectedCompositionThumbnailsSource.GetSelectedCompositionThumbnails(this)) > 0)
            {
                CompositionThumbnailViewModel firstSelected = SelectedCompositionThumbnailsSource.GetSelectedCompositionThumbnails(this).FirstOrDefault();
                image = await (firstSelected == null
                    ? null
                    : PageBitmapLoader.LoadPageAsync(
                        DocumentRendererFactory.Create(CompositionThumbnailDocumentReader.GetDocument(firstSelected)),
                        PageNumberReader.GetPageNumber(SelectedCompositionThumbnailsSource.GetSelectedCompositionThumbnails(this).FirstOrDefault()),
                        true));
            }

            if (image == null)
            {
                return string.Empty;
            }

            imageContext.image = image;
            // The loaded page is released when the method ends, on every path.
            using Bitmap loadedPage = image;

            // The selection corners are in preview coordinates, and dividing by the preview scale
            // gives page coordinates. Min and Abs handle a drag in any direction: _startX 200,
            // _endX 100 and scale 2 give left 50 and width 50.
            double top = Math.Min(_startY / PreviewScaleReader.GetScale(this), _endY / PreviewScaleReader.GetScale(this));
            double left = Math.Min(_startX / PreviewScaleReader.GetScale(this), _endX / PreviewScaleReader.GetScale(this));
            double height = Math.Abs(_startY / PreviewScaleReader.GetScale(this) - _endY / PreviewScaleReader.GetScale(this));
            double width = Math.Abs(_endX / PreviewScaleReader.GetScale(this) - _startX / PreviewScaleReader.GetScale(this));
            // Only the size is capped to the page here. The offset is handled later in the crop
            // paths.
            width = width > BitmapWidthProvider.GetWidth(imageContext.image) ? BitmapWidthProvider.GetWidth(imageContext.image) : width;
            height = height > BitmapHeightProvider.GetHeight(imageContext.image) ? BitmapHeightProvider.GetHeight(imageContext.image) : height;

            if (isBarcode)
            {
                // The whole page goes to barcode extraction without cropping when the crop mode
                // reads 1 or either dimension equals EmbeddedData.GetDouble(2).
                if ((byte)CropModeReader.GetCropMode(this) == 1
                    || width == EmbeddedData.GetDouble(2)
                    || height == EmbeddedData.GetDouble(2))
                {
                    BarcodeContext barcodeContext = new BarcodeContext();
                    barcodeContext.Context = imageContext;
                    barcodeContext.TextResult = new TaskCompletionSource<string>();
                    barcodeContext.CompletionResult = new TaskCompletionSource<bool>();
                    // Extraction runs on the thread pool and reports through the two completion
                    // sources. Its text is used only when CompletionResult is true.
                    await Task.Run(new Action(barcodeContext.ExtractText));
                    if (barcodeContext.CompletionResult.Task.Result)
                    {
                        text = barcodeContext.TextResult.Task.Result;
                    }
                }
                else
                {
                    CropContext cropContext = new CropContext();
                    cropContext.Context = imageContext;
                    // An area narrower or shorter than EmbeddedData.GetDouble(12) is rejected
                    // before any bitmap is cloned.
                    if (width < EmbeddedData.GetDouble(12) || height < EmbeddedData.GetDouble(12))
                    {
                        return string.Empty;
                    }

                    // Shrinks the width by the amount the area overflows the right edge, so the
                    // crop stays inside the page. Example: page width 100, left 80 and width 40
                    // give a right edge of 120, so the width becomes 20. The bottom edge is
                    // trimmed the same way.
                    if (left + width > BitmapWidthProvider.GetWidth(cropContext.Context.image))
                    {
                        width -= Math.Abs(BitmapWidthProvider.GetWidth(cropContext.Context.image) - (left + width));
                    }

                    if (top + height > BitmapHeightProvider.GetHeight(cropContext.Context.image))
                    {
                        height -= Math.Abs(BitmapHeightProvider.GetHeight(cropContext.Context.image) - (top + height));
                    }

                    // The rectangle is truncated to integers and passed, with the page and preview
                    // sizes, to RectangleScaler. Its result is the region cloned in the
                    // EmbeddedData.GetInt(46) pixel format.
                    Rectangle area = RectangleScaler.ScaleToImage(
                        new Rectangle((int)left, (int)top, (int)width, (int)height),
                        BitmapHeightProvider.GetHeight(cropContext.Context.image),
                        BitmapWidthProvider.GetWidth(cropContext.Context.image),
                        previewHeight,
                        previewWidth);
                    cropContext.Bitmap = cropContext.Context.image.Clone(area, (PixelFormat)EmbeddedData.GetInt(46));
                    cropContext.TextResult = new TaskCompletionSource<string>();
                    cropContext.CompletionResult = new TaskCompletionSource<bool>();
                    await Task.Run(new Action(cropContext.ExtractTextFromBitmap));
                    if (cropContext.CompletionResult.Task.Result)
                    {
                        text = cropContext.TextResult.Task.Result;
                    }

                    // The cropped clone is disposed once its result has been read. The page bitmap
                    // is released separately at the end of the method.
                    cropContext.Bitmap?.Dispose();
                }
            }
            else
            {
                ImageProcessingWorker worker = new ImageProcessingWorker();
                worker.Context = imageContext;
                // Outside barcode mode, a whole-page request is refused: a selection hint is shown
                // through the error dialog and nothing is returned.
                if ((byte)CropModeReader.GetCropMode(this) == 1
                    || width == EmbeddedData.GetDouble(2)
                    || height == EmbeddedData.GetDouble(2))
                {
                    Logger2.LogError(ActionBuilder.Build(), SelectionHintProvider.GetMessage(), DialogOptionsProvider.GetDefault(), null);
                    return string.Empty;
                }

                // Uses the same minimum size as the barcode crop path before any cloning.
                if (height < EmbeddedData.GetDouble(12) || width < EmbeddedData.GetDouble(12))
                {
                    return string.Empty;
                }

                // Trims the right and bottom overflow the same way as the barcode crop path.
                if (left + width > BitmapWidthProvider.GetWidth(worker.Context.image))
                {
                    width -= Math.Abs(BitmapWidthProvider.GetWidth(worker.Context.image) - (left + width));
                }

                if (top + height > BitmapHeightProvider.GetHeight(worker.Context.image))
                {
                    height -= Math.Abs(BitmapHeightProvider.GetHeight(worker.Context.image) - (top + height));
                }

                Rectangle area = RectangleScaler.ScaleToImage(
                    new Rectangle((int)left, (int)top, (int)width, (int)height),
                    BitmapHeightProvider.GetHeight(worker.Context.image),
                    BitmapWidthProvider.GetWidth(worker.Context.image),
                    previewHeight,
                    previewWidth);
                worker.Bitmap = worker.Context.image.Clone(area, (PixelFormat)EmbeddedData.GetInt(46));
                worker.TextResult = new TaskCompletionSource<string>();
                worker.CompletionResult = new TaskCompletionSource<bool>();
                await Task.Run(new Action(worker.ProcessImage));
                if (worker.CompletionResult.Task.Result)
                {
                    // Only this path trims surrounding whitespace from the extracted text.
                    text = worker.TextResult.Task.Result.Trim();
                }
            }

            // The page bitmap is released here; early returns release it through the using
            // declaration above.
            imageContext.image?.Dispose();
            return text;
        }

        /// <summary>
        /// Shows a composition page with its edits applied. A null document resets the preview and
        /// status, while a missing file or a busy composition leaves the current preview unchanged.
        /// Any exception is logged and shown in an error dialog rather than rethrown.
        /// </summary>
        private async Task LoadEditedPageAsync(CompositionThumbnailViewModel thumbnail)
        {
            try
            {
                if (CompositionDocumentReader.GetDocument(thumbnail) == null)
                {
                    ProgressUpdater.Update(this, EmptyPreviewSource.GetEmptyPreview(this));
                    ImageSelectionNotifier.SetStatus(this, StatusMessageSource.GetDefaultMessage());
                    return;
                }

                if (!System.IO.File.Exists(DocumentNameProvider.GetFileName(CompositionDocumentReader.GetDocument(thumbnail))))
                {
                    return;
                }

                if (CompositionBusyChecker.IsBusy(this))
                {
                    return;
                }

                // The raw page is disposed when this block ends. By then EditedPageRenderer has
                // produced the separate bitmap that becomes the preview.
                using (Bitmap page = await PageBitmapLoader.LoadPageAsync(
                    DocumentRendererFactory.Create(CompositionDocumentReader.GetDocument(thumbnail)),
                    PageNumberReader.GetPageNumber(thumbnail),
                    false))
                {
                    Bitmap editedPage = EditedPageRenderer.Render(page, thumbnail);
                    PreviewImageSetter.SetPreviewImage(this, editedPage);
                    // The status joins the default message, resource string 38234 and the
                    // formatted file name.
                    ImageSelectionNotifier.SetStatus(this, PathCombiner.Combine(
                        StatusMessageSource.GetDefaultMessage(),
                        StringResources.GetString(38234),
                        PageNumberFormatter.Format(DocumentNameProvider.GetFileName(CompositionDocumentReader.GetDocument(thumbnail)))));
                }
            }
            catch (Exception ex)
            {
                LogWriter.Error(Logger, ExceptionFormatter.GetMessage(ex));
                Logger2.LogError(ActionBuilder.Build(), ExceptionFormatter.GetMessage(ex), DialogOptionsProvider.GetDefault(), null);
            }
        }

        /// <summary>
        /// Shows an unedited page and records displayPageNumber as the selected page. With no
        /// document, the preview is cleared only when either page number is 0, but the status is
        /// still reset. A missing file returns before the selected page is set. A busy composition
        /// skips rendering but still sets the selected page.
        /// </summary>
        private async Task LoadPageAsync(Document document, int originalDocumentPageNumber, int displayPageNumber)
        {
            try
            {
                if (document == null)
                {
                    if (originalDocumentPageNumber == 0 || displayPageNumber == 0)
                    {
                        ProgressUpdater.Update(this, EmptyPreviewSource.GetEmptyPreview(this));
                    }

                    ImageSelectionNotifier.SetStatus(this, StatusMessageSource.GetDefaultMessage());
                }
                else
                {
                    if (!System.IO.File.Exists(DocumentNameProvider.GetFileName(document)))
                    {
                        return;
                    }

                    if (!CompositionBusyChecker.IsBusy(this))
                    {
                        using (Bitmap page = await OriginalPageLoader.LoadPageAsync(document, originalDocumentPageNumber))
                        {
                            // The page is drawn onto a new bitmap of the same size and resolution
                            // in the EmbeddedData.GetInt(46) pixel format. The preview therefore
                            // holds a converted copy rather than the loader's bitmap.
                            using (Bitmap preview = BlankBitmapFactory.Create(
                                BitmapWidthProvider.GetWidth(page),
                                BitmapHeightProvider.GetHeight(page),
                                (PixelFormat)EmbeddedData.GetInt(46)))
                            {
                                preview.SetResolution(page.HorizontalResolution, page.VerticalResolution);
                                using (Graphics graphics = GraphicsFactory.FromImage(preview))
                                {
                                    graphics.DrawImage(page, new Rectangle(0, 0, BitmapWidthProvider.GetWidth(page), BitmapHeightProvider.GetHeight(page)));
                                }

                                // A clone is passed on because preview is disposed when its using
                                // block ends.
                                PreviewImageSetter.SetPreviewImage(this, (Bitmap)preview.Clone());
                                ImageSelectionNotifier.SetStatus(this, PathCombiner.Combine(
                                    StatusMessageSource.GetDefaultMessage(),
                                    StringResources.GetString(38230),
                                    PageNumberFormatter.Format(DocumentNameProvider.GetFileName(document))));
                            }
                        }
                    }
                }

                SelectedPageSetter.SetSelectedPage(this, displayPageNumber);
            }
            catch (Exception ex)
            {
                LogWriter.Error(Logger, ExceptionFormatter.GetMessage(ex));
                Logger2.LogError(ActionBuilder.Build(), ExceptionFormatter.GetMessage(ex), DialogOptionsProvider.GetDefault(), null);
            }
        }

        /// <summary>
        /// A composition entry marked as edited goes through the edited-page loader, and any other
        /// entry through the plain-page loader. Either way its composition index becomes the
        /// selected one. A plain thumbnail resets the selected composition index to 0. The last
        /// preview is recorded only after the load has been awaited.
        /// </summary>
        private async Task LoadPreviewImageAsync(ThumbnailViewModelBase last)
        {
            CompositionThumbnailViewModel? compositionThumbnail = last as CompositionThumbnailViewModel;
            if (compositionThumbnail != null)
            {
                if (CompositionThumbnailEditState.IsEdited(compositionThumbnail))
                {
                    await EditedPageLoader.LoadAsync(this, compositionThumbnail);
                }
                else
                {
                    await PageLoader.LoadAsync(this, ThumbnailPageReader.GetDocument(last), PageNumberReader.GetPageNumber(last), DisplayPageNumberReader.GetDisplayPageNumber(last));
                }

                SelectedCompositionIndexSetter.SetIndex(this, CompositionIndexReader.GetIndex(compositionThumbnail));
            }
            else
            {
                await PageLoader.LoadAsync(this, ThumbnailPageReader.GetDocument(last), PageNumberReader.GetPageNumber(last), DisplayPageNumberReader.GetDisplayPageNumber(last));
                SelectedCompositionIndexSetter.SetIndex(this, 0);
            }

            LastPreviewSetter.SetLastPreview(this, last);
        }
    }
}
