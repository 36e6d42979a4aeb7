/*
 * Builds one output document (TIFF, PDF variants, DOCX, XLSX or text) from composition page
 * thumbnails, and saves whole document lists. The public ComposeDocx, ComposeTiff and ComposePdf
 * entry points call ComposeDocumentAsync, which checks save conditions and picks file names. It
 * then takes the shared Semaphore and either starts an upload or runs ComposeFilesAsync on a
 * background thread. SaveCompositionThumbnailsAsync writes through a temporary file filled by
 * RenderPagesAsync, which turns each kept thumbnail into a bitmap and feeds a single
 * DocumentProcessor. SaveDocuments follows the same semaphore pattern for whole documents.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using Braravik.Engine.Standard;
using Braravik.Engine.Standard.Models;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.ViewModels
{
	/// <summary>
	/// Основна View-модель електронного документообігу.
	/// </summary>
	public partial class DesktopClientMainViewModel
    {

        #region Composition

        /// <summary>
        /// Зберегти сторінки композиції у файл через тимчасовий файл.
        /// </summary>
        /// <param name="fileName">Шлях до результуючого файла.</param>
        /// <param name="thumbnails">Сторінки композиції.</param>
        /// <param name="saveFormat">Формат збереження.</param>
        /// <param name="imageProcessing">Чи застосовувати обробку зображень.</param>
        private async Task SaveCompositionThumbnailsAsync(string fileName, IEnumerable<CompositionThumbnailViewModel> thumbnails,
            SaveFormat saveFormat, bool imageProcessing)
        {
            // Rendering targets this temporary path, so the file at fileName is not touched unless
            // rendering reports success.
            var tmpFileName = Path.GetTempFileName();
            try
            {
                // When the result is false, nothing is moved and the file at fileName stays as it
                // was.
                if (await RenderPagesAsync(tmpFileName, fileName, thumbnails, saveFormat, imageProcessing))
                {
                    if (!Directory.Exists(TempFolderPath))
                        Directory.CreateDirectory(TempFolderPath);
                    File.Move(tmpFileName, fileName);
                }
            }
            catch (Exception)
            {
                // Cleanup runs only when an exception escapes, and the bare throw keeps the
                // original stack for the caller.
                if (File.Exists(tmpFileName))
                    File.Delete(tmpFileName);
                throw;
            }
        }

        /// <summary>
        /// Сформувати сторінки композиції та зберегти їх у тимчасовий файл.
        /// </summary>
        /// <returns>Чи вдалося зберегти документ.</returns>
        private async Task<bool> RenderPagesAsync(string tmpFileName, string fileName,
            IEnumerable<CompositionThumbnailViewModel> thumbnails, SaveFormat saveFormat, bool imageProcessing)
        {
            var result = false;
            // Deleted thumbnails are dropped before counting, so progress counts only written
            // pages; with three pages the messages read 1 of 3, 2 of 3, 3 of 3.
            var pages = thumbnails.Where(p => p.State != ThumbnailState.Deleted).ToList();
            var pageCount = pages.Count;
            var pageIndex = 1;
            var shortFileName = Path.GetFileName(fileName);
            // These remember the size of the last loaded real page; zero means no real page has
            // been loaded yet.
            var lastWidth = 0;
            var lastHeight = 0;
            OcrResult[] ocrResults = null;

            BusyContent = saveFormat == SaveFormat.Tiff ? SavingTiffText : SavingDocumentText;

            // One processor collects every page and writes them all at once after the loop.
            var documentProcessor = new DocumentProcessor();
            documentProcessor.Config = _configure;

            foreach (var thumbnail in pages)
            {
                BusyContent = string.Format(SavingPageText, shortFileName, pageIndex++, pageCount);

                Bitmap page;
                // A blank first page gets 2480x3508 pixels; a blank page after a 1700x2200 page
                // gets 1700x2200. Either way it is set to 300 dpi and filled white.
                if (thumbnail.State == ThumbnailState.Blank)
                {
                    // Порожня сторінка розміром з попередню.
                    page = new Bitmap(lastWidth == 0 ? 2480 : lastWidth, lastHeight == 0 ? 3508 : lastHeight,
                        PixelFormat.Format24bppRgb);
                    page.SetResolution(300f, 300f);
                    using (var graphics = Graphics.FromImage(page))
                    {
                        graphics.FillRectangle(Brushes.White, 0, 0, page.Width, page.Height);
                    }
                }
                else
                {
                    Bitmap bitmap;
                    if (thumbnail.IsEdited)
                    {
                        // The loaded original is disposed by the using block; only the bitmap
                        // returned by ApplyThumbnailChanges is kept.
                        using (var original = await LoadPageBitmapAsync(thumbnail.Document.FileName, thumbnail.PageNumber, true))
                        {
                            bitmap = ApplyThumbnailChanges(original, thumbnail);
                        }
                    }
                    else
                    {
                        bitmap = await LoadPageBitmapAsync(thumbnail.Document.FileName, thumbnail.PageNumber, true);
                    }

                    // Size is recorded before rotation, so a blank page after a page rotated by 90
                    // gets the unrotated width and height.
                    lastWidth = bitmap.Width;
                    lastHeight = bitmap.Height;

                    // -90 and 270 both rotate by 270; any other value, including 0, leaves the
                    // bitmap as loaded.
                    switch (thumbnail.Rotation)
                    {
                        case 90:
                            bitmap.RotateFlip(RotateFlipType.Rotate90FlipNone);
                            break;
                        case 180:
                            bitmap.RotateFlip(RotateFlipType.Rotate180FlipNone);
                            break;
                        case -90:
                        case 270:
                            bitmap.RotateFlip(RotateFlipType.Rotate270FlipNone);
                            break;
                    }

                    page = bitmap;
                }

                var toolboxItems = thumbnail.ToolboxItems.ToList();
                // Only a blank thumbnail can get here without a document, since the other branch
                // reads Document.FileName; GetValueOrDefault then turns the null into false.
                var isSameExtension = thumbnail.Document == null
                    ? (bool?)null
                    : string.Equals(thumbnail.Document.OriginalExtension, "<unreadable>");

                // The bitmap returned by DrawToolboxItems replaces page, and that is the one added
                // and then disposed.
                page = DrawToolboxItems(page, toolboxItems, thumbnail.IsEdited, isSameExtension.GetValueOrDefault());
                documentProcessor.AddPage(page, false);
                if (page != null)
                    page.Dispose();

                // The abort flag is checked after the page is added, so pages gathered so far are
                // still saved by the switch below.
                if (_abortComposition)
                    break;
            }

            try
            {
                // Jpeg, Png, Bmp and Gif leave result false, so the caller moves nothing. An
                // unknown format throws, is caught below and yields false.
                switch (saveFormat)
                {
                    case SaveFormat.Tiff:
                        result = documentProcessor.SaveTiff(tmpFileName, "", imageProcessing, 100);
                        break;
                    case SaveFormat.SearchablePdf:
                    case SaveFormat.Pdf:
                        result = documentProcessor.SavePdf(tmpFileName, out ocrResults, true, "", imageProcessing);
                        break;
                    case SaveFormat.PdfA:
                    case SaveFormat.SearchablePdfA:
                        // The conformance level comes from the selected template, or PdfA1B when
                        // none is selected; the last argument is true only for SearchablePdfA.
                        result = documentProcessor.SavePdfA(tmpFileName, "", imageProcessing,
                            (int)(SelectedQualetoTemplate?.OutputPdfAConformanceLevel ?? PdfAConformanceLevel.PdfA1B),
                            saveFormat == SaveFormat.SearchablePdfA);
                        break;
                    case SaveFormat.Docx:
                        result = documentProcessor.SaveDocx(tmpFileName, ref ocrResults, null);
                        break;
                    case SaveFormat.Xlsx:
                        result = documentProcessor.GenerateExcel(tmpFileName, out ocrResults);
                        break;
                    case SaveFormat.Txt:
                        result = documentProcessor.SaveText(tmpFileName, ref ocrResults, "");
                        break;
                    case SaveFormat.Jpeg:
                    case SaveFormat.Png:
                    case SaveFormat.Bmp:
                    case SaveFormat.Gif:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("<unreadable>", saveFormat, null);
                }

                documentProcessor?.Dispose();
            }
            catch (Exception e)
            {
                // Save errors are logged and shown here and reported as false instead of being
                // rethrown to the caller.
                Logger.Error(e.Demystify());
                MessageBoxNotify.Error(ApplicationTitle, e.Demystify(), string.Empty, null);
                return false;
            }

            return result;
        }

        /// <summary>
        /// Скласти документ з композиції у вказаному форматі.
        /// </summary>
        /// <param name="saveFormat">Формат збереження.</param>
        private async Task ComposeDocumentAsync(SaveFormat saveFormat)
        {
            // Image processing is on only when a template is selected, processing and the template
            // are both enabled, and ImageProcessingCount is above zero.
            var imgProcessing = SelectedQualetoTemplate?.ImageProcessingEnabled == true && SelectedQualetoTemplate.IsEnabled
                                && ClientSettings.ImageProcessingCount > 0;

            // Both early exits happen before the semaphore is taken.
            if (!await CanSaveAsync())
                return;

            var fileNames = GetCompositionFileNames(saveFormat);
            if (fileNames == null || !fileNames.Any())
                return;

            // Clears any abort left over from a previous run, so it cannot stop this one.
            _abortComposition = false;

            // The semaphore serializes composition and document saving, which both wait on it.
            await Semaphore.WaitAsync();

            if (TemplatesUploadRequired(_qualetoTemplatesSettings))
            {
                // The upload is started without being awaited, and IsComposing is not set on this
                // path.
                Task.Run(() => UploadCompositionAsync(fileNames, saveFormat, imgProcessing));
                return;
            }

            IsComposing = true;
            try
            {
                await Task.Run(() => ComposeFilesAsync(fileNames, saveFormat, imgProcessing));
            }
            finally
            {
                // Released even if ComposeFilesAsync throws; the exception then reaches the public
                // wrapper.
                Semaphore.Release();
            }
        }

        /// <summary>
        /// Скласти документ у форматі Docx.
        /// </summary>
        public async void ComposeDocx()
        {
            // As an async void method, nothing observes its exceptions, so they are logged and
            // shown here. The three wrappers differ only in format.
            try
            {
                await ComposeDocumentAsync(SaveFormat.Docx);
            }
            catch (Exception e)
            {
                Logger.Error(e.Demystify());
                MessageBoxNotify.Error("<unreadable>", e.Demystify(), null, null);
            }
        }

        /// <summary>
        /// Скласти документ у форматі Tiff.
        /// </summary>
        public async void ComposeTiff()
        {
            try
            {
                await ComposeDocumentAsync(SaveFormat.Tiff);
            }
            catch (Exception e)
            {
                Logger.Error(e.Demystify());
                MessageBoxNotify.Error("<unreadable>", e.Demystify(), null, null);
            }
        }

        /// <summary>
        /// Скласти документ у форматі Pdf.
        /// </summary>
        public async void ComposePdf()
        {
            try
            {
                await ComposeDocumentAsync(SaveFormat.Pdf);
            }
            catch (Exception e)
            {
                Logger.Error(e.Demystify());
                MessageBoxNotify.Error("<unreadable>", e.Demystify(), null, null);
            }
        }

        #endregion

        #region Save documents

        /// <summary>
        /// Зберегти документи у вказаному форматі.
        /// </summary>
        /// <param name="saveFormat">Формат збереження.</param>
        private async void SaveDocuments(SaveFormat saveFormat)
        {
            // Saving is refused while any document is still uploading.
            if (Documents.Any(d => d.Status == DocumentUploadState.Uploading))
            {
                MessageBoxNotify.Error(ApplicationTitle, DocumentsUploadingText, string.Empty, null);
                return;
            }

            if (!await CanSaveAsync())
                return;

            // IsSaving is set before the file name is chosen and cleared again if no file is
            // chosen.
            IsSaving = true;

            // The list is copied so the background work sees a fixed set of documents.
            var documents = Documents.ToList();
            var outPutFile = GetFileName(saveFormat);
            if (outPutFile == null)
            {
                IsSaving = false;
                return;
            }

            await Semaphore.WaitAsync();

            if (TemplatesUploadRequired(_qualetoTemplatesSettings))
            {
                // The upload save is started without being awaited; the semaphore is released here
                // only after a local save completes.
                Task.Run(() => StartSaveAsync(documents, outPutFile, saveFormat));
            }
            else
            {
                await Task.Run(() => ProcessSaveFile(documents, outPutFile, saveFormat));
                Semaphore.Release();
            }

            // Cleared right after the upload is started as well as after a local save.
            IsSaving = false;
        }

        #endregion

    }
}
