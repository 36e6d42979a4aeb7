/*
 * Loads PDFs, Office files, TIFF and other image files or in-memory images into an ordered list of
 * documents, then rasterizes their pages, OCRs them and writes searchable or image-only PDF, Word,
 * Excel or plain text output. Every export that needs text goes through OcrAllPages, which queues
 * one entry per page across all documents, lets noOfThreads worker threads drain that queue
 * through StartOcring, and sorts the results back into document and page order. Page images saved
 * as JPG go to a per-instance temporary folder and are keyed by a running page index in a
 * SortedDictionary that the PDF writers read in order. Zone, OMR, MICR and orientation calls
 * rasterize one page on demand. Dispose frees the PDF readers, Office documents and in-memory
 * image buffers the documents hold.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using Braravik.Engine.Excel;
using Braravik.Engine.Models;
using Braravik.Engine.Standard.Helpers;
using Braravik.Engine.Standard.Models;
using Braravik.Engine.Wrapper;
using Braravik.Engine.Wrapper.Models;
using NLog;

namespace Braravik.Engine.Standard
{
   /// <summary>
   ///    Class provides the toolset for OCRing the documents (images, pdfs)
   /// </summary>
   public partial class DocumentProcessor : IDisposable
   {
      private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
      /// <summary>
      /// Static, so it is shared by every instance; OcrAllPages starts this many worker threads.
      /// With 0 no worker starts, so OcrAllPages returns true with an empty result and the queued
      /// pages stay in OcringDetails.
      /// </summary>
      public static int noOfThreads = 1;
      /// <summary>
      /// A clone is taken so that changing its number format in the constructor does not alter the
      /// culture object the thread already uses.
      /// </summary>
      private readonly CultureInfo _customCulture = (CultureInfo) Thread.CurrentThread.CurrentCulture.Clone();
      /// <summary>
      /// Initialised in the constructor and deleted in Dispose; SaveImagesToTemporaryFolder uses it
      /// to free the images produced by image processing.
      /// </summary>
      private readonly ImageProcessorManaged _imageProcessorManaged = new ImageProcessorManaged();
      /// <summary>
      /// The list order is the output page order, and a document's position here is the
      /// documentIndex that the single-page calls and OcrResult.DocumentIndex refer to; prepending
      /// shifts every later index by one.
      /// </summary>
      public readonly List<Document> Documents = new List<Document>();
      /// <summary>
      /// Read on every export for languages, mask and highlight filters and colours, image
      /// processing features and PDF/A level; TestRedaction replaces it after loading.
      /// </summary>
      public Configure Config = new Configure();
      /// <summary>
      /// Eight characters from A-Z and 0-9, regenerated after each searchable PDF or text export so
      /// the next export writes to a new folder.
      /// </summary>
      private string _folderName;

      /// <summary>
      /// Public instance queue; OcrAllPages fills it with one entry per page and the workers in
      /// StartOcring empty it.
      /// </summary>
      public ConcurrentQueue<OcringDetail> OcringDetails = new ConcurrentQueue<OcringDetail>();

      private readonly Random _random = new Random();

      /// <summary>
      /// The order matters: the folder name must exist before TempImageFolder is first read, and
      /// the image processor must be initialised before any page is processed.
      /// </summary>
      public DocumentProcessor()
      {
         _customCulture.NumberFormat.NumberDecimalSeparator = ".";
         // Setting CultureInfo.CurrentCulture applies to the calling thread, so numbers formatted
         // there use "." as decimal separator, for example 0.5 is written "0.5" and not "0,5".
         CultureInfo.CurrentCulture = _customCulture;
         _imageProcessorManaged.Init();
         LoggerHelper.SetConfiguration();
         GenerateRandomFolderName();
      }

      /// <summary>
      /// Redacts the source image and converts that image to PDF and draw that redacted pdf image
      /// </summary>
      /// <param name="srcImage"></param>
      /// <param name="rdcImage"></param>
      /// <param name="imageProcessing"></param>
      /// <param name="config"></param>
      /// <returns></returns>
      public static bool TestRedaction(Bitmap srcImage, out Bitmap rdcImage, bool imageProcessing, Configure config)
      {
         // Runs a full redaction round trip: the bitmap is loaded into a new processor with the
         // given configuration, turned into a searchable PDF in a temporary folder, that PDF is
         // loaded into a second processor and its first page is rasterized back to a bitmap.
         rdcImage = null;

         var tempPdf = string.Empty;

         try
         {
            using (var newDoc = new DocumentProcessor())
            {
               newDoc.LoadDocument(srcImage);
               // Config is only read when the PDF is generated, so replacing it after LoadDocument
               // still takes effect.
               newDoc.Config = config;

               // The folder is made unique by the processor's random folder name, so concurrent
               // calls do not share the test PDF.
               var folder = Path.GetTempPath() + "\\QualetoRedactionTest\\" + newDoc._folderName;
               if (!Directory.Exists(folder)) Directory.CreateDirectory(folder);

               tempPdf = folder + "\\testRedaction.pdf";
               // Image is placed over the text, no PDF password is set, and imageProcessing
               // decides whether the configured image processing features run before saving the
               // page image.
               if (!newDoc.GenerateSearchablePdf(tempPdf, out _, true, string.Empty, imageProcessing))
                  throw new BraravikException("Failed to generate Pdf {0}", "TestRedaction");

               using (var pdfDoc = new DocumentProcessor())
               {
                  pdfDoc.LoadDocument(tempPdf, string.Empty);

                  // Page 0 at 120 dpi; the redacted page image of the generated PDF is what the
                  // caller receives.
                  var rdcPdfImage = pdfDoc.RasterizePage(pdfDoc.Documents[0], 0, 120);

                  // When we dispose the image rdcImage disposes too, we have to replicate the
                  // image to be able to dispose it in using block.
                  rdcImage = (Bitmap)rdcPdfImage.Clone();
                  rdcPdfImage.Dispose();

                  return true;
               }
            }
         }
         catch (Exception ex)
         {
            // Every failure, including the one thrown above for a failed PDF, reaches the caller
            // as a BraravikException carrying only the message text.
            throw new BraravikException("Failed to generate Pdf {0}", ex.Message);
         }
         finally
         {
            try
            {
               // Runs on success and failure; when tempPdf is still empty File.Delete throws, and
               // the empty catch swallows that as well.
               File.Delete(tempPdf);
            }
            catch
            {
               // Ignore.
            }
         }
      }

      /// <summary>
      /// Raised through OnRaiseProgressEvent at the start of loading, OCR, zone and export steps;
      /// StartOcring raises it from worker threads, so handlers may run off the caller's thread.
      /// </summary>
      public event EventHandler<ProgressEvent> ProgressEvent;
      /// <summary>
      /// Total pages across all documents, recomputed on every read; a 3-page PDF plus one image
      /// gives 4, and the OCR and export arrays are sized from it.
      /// </summary>
      public int PageCount => Documents.Sum(docs => docs.PageNumber);

      /// <summary>
      /// Each read creates the folder again if it is missing, which is why deleting it and reading
      /// the property later still yields a usable folder.
      /// </summary>
      private string TempImageFolder
      {
         get
         {
            // Path.GetTempPath ends in a directory separator, so the folder name is appended
            // directly.
            var path = Path.GetTempPath() + _folderName;
            if (!Directory.Exists(path)) Directory.CreateDirectory(path);
            return path;
         }
      }

      private void GenerateRandomFolderName()
      {
         // Enumerable.Repeat yields the 36-symbol alphabet eight times and one random character is
         // taken from each copy, giving a name such as "K3Z0QA7B".
         _folderName = new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789",8)
            .Select(s => s[_random.Next(s.Length)]).ToArray());

         Logger.Trace("Random folder name generated: {0}", _folderName);
      }

      /// <summary>
      /// The image is resized to A4 by Helper.ToA4 when it is not already A4 and converted into a
      /// BraravikImage; the document keeps that image buffer until Dispose frees it.
      /// </summary>
      public bool LoadDocument(Image image, bool prepend = false)
      {
         OnRaiseProgressEvent(new ProgressEvent("Image", MethodBase.GetCurrentMethod()?.Name));
         if (!Helper.IsA4(image)) image = Helper.ToA4(image);
         var img = Helper.ConvertToBraravikImage(image);
         // In-memory images always count as one page.
         var newDocument = new Document {Type = DocumentType.ImageData, Img = img, PageNumber = 1};
         // prepend puts the page before all loaded documents, so it becomes page 1 of every later
         // export.
         if (!prepend)
            Documents.Add(newDocument);
         else
            Documents.Insert(0, newDocument);
         return true;
      }

      /// <summary>
      /// Load document contents
      /// </summary>
      /// <param name="documentPath"></param>
      /// <param name="pdfPassword"></param>
      /// <param name="prepend"></param>
      /// <returns></returns>
      public bool LoadDocument(string documentPath, string pdfPassword = "", bool prepend = false)
      {
         // The extension decides the branch; PDF is checked first, then Office, then other
         // supported image files, and anything else is rejected.
         try
         {
            Logger.Trace("Loading Document {0} prepend {1}", documentPath, prepend);
            OnRaiseProgressEvent(new ProgressEvent(documentPath, MethodBase.GetCurrentMethod()?.Name));
            if (Helper.IsPdf(documentPath))
            {
               // The reader is opened with PageDimensions(0.5) only to read the page count;
               // rendering later opens its own reader at the requested resolution.
               var pdfDoc = DocLib.Instance.GetDocReader(documentPath, pdfPassword, new PageDimensions(0.5));
               var pageCount = pdfDoc.GetPageCount();
               pdfDoc.Dispose();
               var newDocument = new Document
               {
                  Type = DocumentType.Pdf,
                  DocumentPath = documentPath,
                  PdfDocument = pdfDoc,
                  PageNumber = pageCount,
                  Password = pdfPassword
               };
               if (!prepend)
                  Documents.Add(newDocument);
               else
                  Documents.Insert(0, newDocument);
               Logger.Trace("Added Pdf pages to the image list");
            }
            else if (Helper.IsOffice(documentPath))
            {
               // The Office document stays open in the Document entry, because RasterizePage
               // renders its pages from this object; Dispose releases it.
               var officeDocument = new OfficeDocument(documentPath, pdfPassword);
               var newDocument = new Document
               {
                  Type = DocumentType.Office,
                  DocumentPath = documentPath,
                  OfficeDocument = officeDocument,
                  PageNumber = officeDocument.PageCount,
                  Password = pdfPassword
               };
               if (!prepend)
                  Documents.Add(newDocument);
               else
                  Documents.Insert(0, newDocument);
               Logger.Trace("Added document pages to the image list");
            }
            else if (Helper.IsSupportedDocument(documentPath))
            {
               // Ordinary image files are single-page; only TIFF files may carry several frames.
               var pgeCount = 1;
               var type = DocumentType.ImageFiles;

               // The extension is compared without regard to case, so ".tif" and ".tiff" files are
               // treated as multi-page TIFF.
               if (string.Equals(Path.GetExtension(documentPath), ".tif", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(Path.GetExtension(documentPath), ".tiff", StringComparison.OrdinalIgnoreCase))
               {
                  type = DocumentType.Tiff;
                  // Each TIFF frame becomes one page, so a 4-frame TIFF adds 4 to PageCount.
                  pgeCount = Helper.GetTifPageCount(documentPath);
               }

               var newDocument = new Document {Type = type, DocumentPath = documentPath, PageNumber = pgeCount};
               if (!prepend)
                  Documents.Add(newDocument);
               else
                  Documents.Insert(0, newDocument);
               Logger.Debug("Added images to the image list");
            }
            else
            {
               // This exception is caught just below and replaced, so callers only see the "Unable
               // to open" message with the file name.
               throw new BraravikException("Failed to load documents, extension not supported");
            }
         }
         catch (Exception)
         {
            // Any failure, such as a wrong PDF password, a missing file or an unsupported
            // extension, surfaces as this exception with only the file name, not the path.
            throw new BraravikException("Unable to open the document: {0}", Path.GetFileName(documentPath));
         }

         return true;
      }

      /// <summary>
      /// </summary>
      /// <param name="image">Source image which needs to be modified.</param>
      /// <param name="modifiedImagePath">Path for image which will replace the source image.</param>
      /// <param name="prepend"></param>
      /// <returns></returns>
      public bool LoadDocument(Image image, string modifiedImagePath, bool prepend = false)
      {
         // Like the single-image overload, but the stored ModifiedImagePath makes StartOcring move
         // or copy that file into the temporary folder as the page image when page images are
         // saved and no mask filters are configured.
         OnRaiseProgressEvent(new ProgressEvent(modifiedImagePath, MethodBase.GetCurrentMethod()?.Name));
         if (!Helper.IsA4(image)) image = Helper.ToA4(image);
         var img = Helper.ConvertToBraravikImage(image);
         var newDocument = new Document
         {
            Type = DocumentType.ImageData,
            Img = img,
            PageNumber = 1,
            ModifiedImagePath = modifiedImagePath
         };
         if (!prepend)
            Documents.Add(newDocument);
         else
            Documents.Insert(0, newDocument);
         return true;
      }

      /// <summary>
      /// Counts pages without loading anything into an instance, using the same extension checks
      /// and TIFF frame count as LoadDocument.
      /// </summary>
      public static int GetDocumentPages(string documentPath, string pdfPassword = "", int resolution = 300)
      {
         try
         {
            if (Helper.IsPdf(documentPath))
            {
               // The resolution only affects the page dimensions given to the PDF reader; the page
               // count does not depend on it.
               var dpi = Constants.ScaleFactorRatio * resolution;
               var dr = DocLib.Instance.GetDocReader(documentPath, pdfPassword, new PageDimensions(dpi));
               var pageCount = dr.GetPageCount();
               dr.Dispose();
               return pageCount;
            }

            if (Helper.IsOffice(documentPath))
            {
               var officeDocument = new OfficeDocument(documentPath, pdfPassword);
               return officeDocument.PageCount;
            }

            if (Helper.IsSupportedDocument(documentPath))
            {
               var pgeCount = 1;
               if (string.Equals(Path.GetExtension(documentPath), ".tif", StringComparison.OrdinalIgnoreCase) ||
                   string.Equals(Path.GetExtension(documentPath), ".tiff", StringComparison.OrdinalIgnoreCase))
                  pgeCount = Helper.GetTifPageCount(documentPath);

               return pgeCount;
            }
            
            throw new BraravikException("Failed to load documents, extension not supported");
         }
         catch (Exception)
         {
            throw new BraravikException("Unable to open the document: {0}", Path.GetFileName(documentPath));
         }
      }

      /// <summary>
      /// Returns the text of one page of one document, as XML when ocrConfig.isXml is set and as
      /// plain text otherwise; pageNum is zero-based here.
      /// </summary>
      public string OcrSinglePage(int pageNum, OCRConfig ocrConfig, int documentIndex = 0)
      {
         var document = Documents[documentIndex];
         OnRaiseProgressEvent(new ProgressEvent(document.DocumentPath, MethodBase.GetCurrentMethod()?.Name, pageNum));

         // This overload also returns the PDF reader for PDF pages, so embedded text can be read
         // in hybrid mode; for other types pdfReader is null.
         var image = RasterizePage(document, pageNum, Constants.OcrImageResolution, out var pdfReader, document.Password);
         var img = Helper.ConvertToBraravikImage(image);

         var pureText = string.Empty;
         var ocr = new Ocr();

         // In hybrid mode embedded PDF text is used when present, and OCR only runs when none was
         // found.
         if (Config.GetHybrid())
         {

            // Only the angle is needed; the preprocessed image returned alongside is released at
            // once.
            ocr.GetOrientationAngle(img, Config.GetOcrLanguages(), out var rotationAngle, out var preprocessImage);
            ocr.ReleaseImage(ref preprocessImage);

            if (pdfReader != null)
            {
               // The text is read with the detected angle, so it lines up with the page as the OCR
               // engine sees it.
               Helper.ExtractingTextFromPdf(out var pdfText, ocrConfig.isXml, 1, pdfReader, Convert.ToInt32(rotationAngle));

               // In XML mode the extracted text is reassembled into the XML result format; in
               // plain mode it is returned as it was extracted.
               if (!pdfText.Equals(string.Empty) && ocrConfig.isXml) { Helper.ReassambleXmlResult(pdfText, Convert.ToInt32(rotationAngle), out pureText); }
               else if (!pdfText.Equals(string.Empty)) { pureText = pdfText; }

               pdfReader.Dispose();
            }
         }

         // Reached in non-hybrid mode, for non-PDF pages, and for PDF pages whose embedded text is
         // empty.
         if (pureText.Equals(string.Empty))
         {

            ocr.OcrImage(img, out var xmlText, out pureText, out var rotationAngle, out var isTable, Config.GetOcrLanguages(), ocrConfig.isXml, false, false, Config.GetAutoCorrectLanguage());

            // The caller gets XML when asked for it; otherwise pureText from OCR is returned.
            if (ocrConfig.isXml) { pureText = xmlText; }

            image.Dispose();
         }
         return pureText;
      }

      /// <summary>
      /// Applies required Zone on the image and sends the page for Zonal Ocr
      /// </summary>
      /// <param name="pageNum"></param>
      /// <param name="zone"></param>
      /// <param name="documentIndex"></param>
      /// <returns></returns>
      public string ZonalOcr(int pageNum, ZoneImage zone, int documentIndex = 0)
      {
         // Crops the zone out of the rasterized page and OCRs only that part; the zone is in
         // pixels of the page rendered at Constants.OcrImageResolution.
         Logger.Trace("Call Zone Ocr image function");
         try
         {
            var document = Documents[documentIndex];
            OnRaiseProgressEvent(new ProgressEvent(document.DocumentPath, MethodBase.GetCurrentMethod()?.Name, pageNum + 1));

            // Get raster image from the given page
            var originalImage = RasterizePage(document, pageNum, Constants.OcrImageResolution, document.Password);

            // The raster size is written back into the zone object, so the caller can see the
            // pixel space its crop rectangle refers to.
            zone.RasterWidth = originalImage.Width;
            zone.RasterHeight = originalImage.Height;

            // CropX, CropY, CropWidth and CropHeight are used as pixels directly; the destination
            // rectangle below has the same size, so the copy is one to one without scaling.
            var zoneFrame = new Rectangle
            (
               zone.CropX,
               zone.CropY,
               zone.CropWidth,
               zone.CropHeight
            );

            // A zero width or height makes the Bitmap constructor throw, which ends in the catch
            // below.
            var imgPart = new Bitmap(zoneFrame.Width, zoneFrame.Height);

            using (var g = Graphics.FromImage(imgPart))
            {
               // Using the rasterize image, trim as Zone size
               //crop the image from given x, y, width, Height
               g.DrawImage(
                  originalImage,
                  new Rectangle(0, 0, imgPart.Width, imgPart.Height),
                  zoneFrame,
                  GraphicsUnit.Pixel);
            }

            var img = Helper.ConvertToBraravikImage(imgPart);

            var ocr = new Ocr();
            // The full page width and height go with the cropped image, so the zone result is tied
            // to the page it came from.
            ocr.ZoneOcr(img, Config.GetOcrLanguages(), originalImage.Width, originalImage.Height, out var value);

            // Dispose the images
            originalImage.Dispose();
            imgPart.Dispose();
            // The BraravikImage built from the crop owns its own buffer, freed here after the OCR
            // call.
            DeleteImage(img, ImageSources.Local);

            return value;
         }
         catch (Exception e)
         {
            // Only the inner exception is passed on, while the message is fixed.
            throw new BraravikException("Failed to identify Zone", e.InnerException);
         }
      }

      /// <summary>
      /// Same crop as ZonalOcr, but the zone is checked for a mark with the configured OMR
      /// sensitivity instead of being read as text.
      /// </summary>
      public string ZonalOmr(int pageNum, ZoneImage zone, int documentIndex = 0)
      {
         Logger.Trace("Call Zone Ocr image function");

         try
         {
            var document = Documents[documentIndex];
            OnRaiseProgressEvent(new ProgressEvent(document.DocumentPath, MethodBase.GetCurrentMethod()?.Name, pageNum + 1));

            // Get raster image from the given page
            var originalImage = RasterizePage(document, pageNum, Constants.OcrImageResolution, document.Password);

            zone.RasterWidth = originalImage.Width;
            zone.RasterHeight = originalImage.Height;


            var zoneFrame = new Rectangle
            (
               zone.CropX,
               zone.CropY,
               zone.CropWidth,
               zone.CropHeight
            );

            var imgPart = new Bitmap(zoneFrame.Width, zoneFrame.Height);

            using (var g = Graphics.FromImage(imgPart))
            {
               // Using the rasterize image, trim as Zone size
               //crop the image from given x, y, width, Height
               g.DrawImage(
                  originalImage,
                  new Rectangle(0, 0, imgPart.Width, imgPart.Height),
                  zoneFrame,
                  GraphicsUnit.Pixel);
            }


            var omr = new Omr();
            var result = omr.DoOmr(imgPart, Config.GetOmrSensitivity());

            // Dispose the images
            imgPart.Dispose();
            originalImage.Dispose();

            // The boolean result is returned as one of the two fixed strings "Filled" or
            // "Unfilled".
            return result ? "Filled" : "Unfilled";
         }
         catch (Exception e)
         {
            throw new BraravikException("Failed to identify Zone", e.InnerException);
         }
      }

      /// <summary>
      /// The null-conditional call makes raising a no-op when nobody subscribed.
      /// </summary>
      protected virtual void OnRaiseProgressEvent(ProgressEvent e)
      {
         //Invoke the Event
         ProgressEvent?.Invoke(this, e);
      }

      /// <summary>
      /// Compute the distance between two colors.
      /// </summary>
      /// <param name="c1">First color.</param>
      /// <param name="c2">Second color.</param>
      /// <returns></returns>
      private static int ColorDiff(Color c1, Color c2)
      {
         // Euclidean distance in RGB space, truncated to int; alpha is ignored. Black (0,0,0)
         // against (30,40,0) gives sqrt(900+1600+0) = 50.
         return (int)Math.Sqrt((c1.R - c2.R) * (c1.R - c2.R)
                               + (c1.G - c2.G) * (c1.G - c2.G)
                               + (c1.B - c2.B) * (c1.B - c2.B));
      }

      /// <summary>
      /// Find the closer defined color for a target color.
      /// </summary>
      /// <param name="target"></param>
      /// <returns></returns>
      private static string GetCloserColor(Color target)
      {
         // The fixed palette of 14 named colours a highlight colour is mapped onto.
         var colors = new List<Color>
         {
            Color.Black,
            Color.Blue,
            Color.Cyan,
            Color.Green,
            Color.Magenta,
            Color.Red,
            Color.Yellow,
            Color.DarkBlue,
            Color.DarkCyan,
            Color.DarkGreen,
            Color.DarkMagenta,
            Color.DarkRed,
            Color.DarkGray,
            Color.LightGray,
         };
 
         // The minimum distance is found first, then FindIndex returns the first colour with that
         // distance, so on a tie the colour listed earlier wins.
         var colorDiffs = colors.Select(n => ColorDiff(n, target));
         var colorDiff = colorDiffs.Min(n => n);
         var colorIndex = colors.FindIndex(n => ColorDiff(n, target) == colorDiff);

         // Example: target (0,0,120) is 120 from Black, 135 from Blue and 19 from DarkBlue
         // (0,0,139), so "DarkBlue" is returned.
         return colors[colorIndex].Name;
      }

      /// <summary>
      /// Creates rtf word file.
      /// </summary>
      /// <param name="outFile"></param>
      /// <param name="outResults"></param>
      /// <param name="password">For masking and highlighting needed (non-searchable)pdf password</param>
      /// <returns></returns>
      public bool GenerateWord(string outFile, out OcrResult[] outResults, string password = null)
      {
         // OCRs every page with image extraction, then hands the per-page XML, page sizes and
         // image boxes to the Word generator, and removes the temporary folder afterwards.
         try
         {
            // Font color for masked words.
            var fc = Color.FromArgb(Config.GetMaskColor());
            // The mask colour becomes a six-digit hex RGB string without alpha, for example ARGB
            // 0xFFFF0000 gives "FF0000".
            var fc2 = $"{fc.R:X2}{fc.G:X2}{fc.B:X2}";
            // The highlight colour is given as the name of the nearest palette colour rather than
            // as an RGB value.
            var highlightFC = GetCloserColor(Color.FromArgb(Config.GetHighlightColor()));

            // This runs the OCR; page images are written to TempImageFolder only for pages where
            // images were found, and the generator reads them from there.
            PrepareDataForDocument(out var textArrayXml,
               out var isTable,
               out var height,
               out var width,
               out var imageBoxes,
               out outResults);

            // Keys are 1-based page numbers; a page without extracted images keeps a null list
            // under its key.
            var imageBoxesDict = new Dictionary<int, List<Braravik.Engine.Word.ImageBox>>();
            for (var i = 0; i < imageBoxes.Length; i++)
            {
               var pageBox = imageBoxes[i]?.Select(imgBox => new Braravik.Engine.Word.ImageBox
                  {MaxX = imgBox.MaxX, MaxY = imgBox.MaxY, MinX = imgBox.MinX, MinY = imgBox.MinY}).ToList();
               imageBoxesDict.Add(i + 1, pageBox);
            }

            var generator = new Word.WordGenerator();
            OnRaiseProgressEvent(new ProgressEvent(outFile, MethodBase.GetCurrentMethod()?.Name, 1));
            generator.GenerateWord(outFile, textArrayXml, width, height, Config.GetMaskedFilters(), fc2,
               Config.GetHighlightFilters(), highlightFC, password, imageBoxesDict, TempImageFolder);

            // Runs only after the generator returns, because the generator reads the page images
            // from this folder.
            Directory.Delete(TempImageFolder, true);

            return true;
         }
         catch (Exception e)
         {
            // Any failure, including OCR failures from PrepareDataForDocument, reaches the caller
            // with the message text only.
            throw new BraravikException("Failed to generate word {0}", e.Message);
         }
      }

      /// <summary>
      /// Creates an excel document with separate sheets for all the pages of the document.
      /// </summary>
      /// <param name="outFile">Path of the resultant excel document.</param>
      /// <param name="outResults">OCR results of all teh pages of the document.</param>
      /// <param name="password">Document password (PDF).</param>
      /// <returns></returns>
      public bool GenerateExcel(string outFile, out OcrResult[] outResults, string password = "")
      {
         try
         {
            // Same OCR preparation as GenerateWord; the workbook is written first and the
            // extracted images are inserted into it afterwards.
            PrepareDataForDocument(out var textArrayXml,
               out var isTable,
               out var height,
               out var width,
               out var imageBoxes,
               out outResults);

            var processor = new Processor();

            OnRaiseProgressEvent(new ProgressEvent(outFile, MethodBase.GetCurrentMethod()?.Name, 1));
            // The mask and highlight colours are passed as the raw configured values here, unlike
            // GenerateWord which converts them.
            processor.GenerateExcel(textArrayXml, isTable, outFile, width, height, Config.GetMaskedFilters(),
               Config.GetHighlightFilters(), Config.GetMaskColor(), Config.GetHighlightColor(), password);

            var stopWatch = new Stopwatch();
            stopWatch.Start();
            var pageDict = new Dictionary<int, PageDetailsWithImages>();
            // One entry per page, keyed 1..PageCount, with the page width, height and image boxes
            // that InsertImage places images by.
            for (var i = 0; i < imageBoxes.Length; i++)
            {
               var pageBox = imageBoxes[i]?.Select(imgBox => new XlImageBox
                  {MaxX = imgBox.MaxX, MaxY = imgBox.MaxY, MinX = imgBox.MinX, MinY = imgBox.MinY}).ToList();
               var pageDetailsWithImages = new PageDetailsWithImages
               {
                  Height = height[i],
                  Width = width[i],
                  XlImageBoxes = pageBox
               };
               pageDict.Add(i + 1, pageDetailsWithImages);
            }

            // The images come from TempImageFolder, which is deleted recursively once insertion is
            // done.
            processor.InsertImage(outFile, PageCount, pageDict, TempImageFolder);
            stopWatch.Stop();
            Logger.Debug("Excel InsertImages for {0} pages took {1} seconds",
               PageCount,
               stopWatch.ElapsedMilliseconds / 1000.0);

            Directory.Delete(TempImageFolder, true);

            return true;
         }
         catch (Exception e)
         {
            throw new BraravikException("Failed to generate excel {0}", e.Message);
         }
      }

      /// <summary>
      /// OCRs every page with image extraction and no JPG saving, and splits the results into
      /// per-page arrays of XML text, table flags, sizes and image boxes.
      /// </summary>
      private void PrepareDataForDocument(out string[] textArrayXml,
         out bool[] isTable,
         out int[] height,
         out int[] width,
         out List<ImageBox>[] imageBoxes,
         out OcrResult[] outResults)
      {
         // The arrays are sized from PageCount; with nothing loaded it is 0 and the check below
         // throws before any use.
         var rotate = new bool[PageCount];
         textArrayXml = new string[PageCount];
         isTable = new bool[PageCount];
         height = new int[PageCount];
         width = new int[PageCount];
         imageBoxes = new List<ImageBox>[PageCount];

         if (Documents.Count == 0)
         {
            Logger.Warn("No documents/images are loaded.");
            throw new BraravikException("No documents/images are loaded.");
         }

         // saveJpg is off, so page images are only saved for pages where image boxes are found.
         var ocrConfig = new OCRConfig
         {
            saveJpg = false,
            extractImages = true
         };

         var imagePaths = new SortedDictionary<int, string>();

         // A failed worker makes this return false; the results gathered so far are then discarded
         // by throwing.
         if (!OcrAllPages(out var ocrResults, ocrConfig, imagePaths))
         {
            Logger.Warn("Failed to OCR pages");
            throw new BraravikException("Failed to OCR pages");
         }

         outResults = ocrResults;
         // ocrResults is sorted by document and page, so index i matches the i-th page across all
         // documents.
         for (var i = 0; i < PageCount; i++)
         {
            textArrayXml[i] = ocrResults[i].XmlText;
            // Pages detected at 90 or 270 degrees are reported with swapped sides: an OCR size of
            // 2480 x 3508 at 90 degrees gives width 3508 and height 2480.
            rotate[i] = ocrResults[i].RotationAngle == 90 || ocrResults[i].RotationAngle == 270;
            isTable[i] = ocrResults[i].IsTable;
            // For rotated pages, image height becomes width vice-versa.
            if (rotate[i])
            {
               height[i] = ocrResults[i].Width;
               width[i] = ocrResults[i].Height;
            }
            else
            {
               height[i] = ocrResults[i].Height;
               width[i] = ocrResults[i].Width;
            }

            imageBoxes[i] = ocrResults[i].ImageBoxes;
         }
      }

      /// <summary>
      ///    Generate the non searchable(image based)/ searchable pdf.
      /// </summary>
      /// <param name="outFile">Output file name.</param>
      /// <param name="outResults"></param>
      /// <param name="overlayImage">
      ///    Overlay image
      ///    If true, image will be on top of searchable text, false image will be behind the searchable text
      /// </param>
      /// <param name="pdfPassword">Pdf password</param>
      /// <param name="imageProcessing"></param>
      /// <returns></returns>
      public bool GenerateSearchablePdf(string outFile,
         out OcrResult[] outResults,
         bool overlayImage = true,
         string pdfPassword = "",
         bool imageProcessing = false)
      {
         // Checks Documents.Count rather than PageCount, so an empty list throws here before any
         // OCR starts.
         if (Documents.Count == 0)
         {
            Logger.Warn("No documents/images are loaded.");
            throw new BraravikException("Failed to generate Searchable Pdf {0}", "No documents/images are loaded.");
         }

         // Only imageProcessing is set; all other OCR options keep the OCRConfig defaults.
         var ocrConfig = new OCRConfig
         {
            imageProcessing = imageProcessing
         };
         // Filled by the workers with global page index to JPG path; the sorted keys give the page
         // order for imagePaths.Values below.
         var imagePaths = new SortedDictionary<int, string>();

         if (!OcrAllPages(out var ocrResults, ocrConfig, imagePaths))
         {
            Logger.Warn("Failed to OCR pages");
            throw new BraravikException("Failed to generate Searchable Pdf {0}", "Failed to OCR pages");
         }

         outResults = ocrResults;

         // identify if rotates are already applied 
         var Options = Config.GetImageProcessFeatures();
         // Tests the Orientation bit of the configured feature mask; this depends on the
         // configuration only, not on the imageProcessing argument.
         var doesImageProcessContainsRotate = ((int) ImageProcessingFeatures.Orientation & Options) != 0;

         // With orientation processing on, each page gets rotation "0" and swapped sides for
         // 90/270; otherwise the detected angle is passed and the sides stay as OCRed. A 2480 x
         // 3508 page at 90 degrees becomes "0", 3508 x 2480 in the first case and "90", 2480 x
         // 3508 in the second.
         var rotates = new string[PageCount];
         for (var i = 0; i < rotates.Length; i++)
            rotates[i] = doesImageProcessContainsRotate ? "0" : ocrResults[i].RotationAngle.ToString(CultureInfo.InvariantCulture);

         // Width per page, following the rule above.
         var widthArr = new int[rotates.Length];
         for (var i = 0; i < rotates.Length; i++)
            if (doesImageProcessContainsRotate)
            {
               // applied rotations, so using width and heights according to angle
               if (ocrResults[i].RotationAngle == 90 || ocrResults[i].RotationAngle == 270)
                  widthArr[i] = ocrResults[i].Height;
               else
                  widthArr[i] = ocrResults[i].Width;
            }
            else
            {
               widthArr[i] = ocrResults[i].Width;
            }

         // Height per page, the counterpart of the width array.
         var heightArr = new int[rotates.Length];
         for (var i = 0; i < rotates.Length; i++)
            if (doesImageProcessContainsRotate)
            {
               // applied rotations, so using width and heights according to angle
               if (ocrResults[i].RotationAngle == 90 || ocrResults[i].RotationAngle == 270)
                  heightArr[i] = ocrResults[i].Width;
               else
                  heightArr[i] = ocrResults[i].Height;
            }
            else
            {
               heightArr[i] = ocrResults[i].Height;
            }

         Logger.Debug("Generating searchable pdf: {0}", outFile);

         // The font letter is 'A' by default; Chinese is checked first, then Japanese, then
         // Arabic, so a configuration with Chinese and Arabic gets 'C'.
         var langToDetermineFont = 'A';
         if (Config.GetOcrLanguages().Contains(OcrLanguage.Chinese.ToString())) langToDetermineFont = 'C';
         else if (Config.GetOcrLanguages().Contains(OcrLanguage.Japanese.ToString())) langToDetermineFont = 'J';
         else if (Config.GetOcrLanguages().Contains(OcrLanguage.Arabic.ToString())) langToDetermineFont = 'X';

         bool isCreated;
         // Arabic goes through PdfHelper only when the image sits behind the text; Arabic with the
         // image on top uses the managed creator like the other languages.
         if (langToDetermineFont.Equals('X') && !overlayImage)
         {
            var textArrXml = ocrResults.Select(n => n.XmlText).ToArray();
            var pdfHelper = new PdfHelper();
            // Both writers get the page images in page-index order, the per-page rotations and
            // sizes, the OCR XML, and the mask and highlight settings.
            isCreated = pdfHelper.GenerateArabicSearchablePdf(outFile,
               imagePaths.Values.ToArray(),
               rotates,
               widthArr,
               heightArr,
               textArrXml,
               PageCount,
               Config.GetMaskedFilters(),
               Config.GetMaskColor(),
               Config.GetHighlightFilters(),
               Config.GetHighlightPath(),
               langToDetermineFont,
               pdfPassword,
               1,
               overlayImage,
               false);
            Logger.Debug(isCreated ? "Successfully generated {0}" : "Failed to generate {0}", outFile);
         }
         else
         {
            var creator = new PdfCreatorManaged();
            OnRaiseProgressEvent(new ProgressEvent(outFile, MethodBase.GetCurrentMethod()?.Name, 1));
            // The progress event is raised only on this branch, not on the Arabic one.
            isCreated = creator.GenerateSearchablePdf(outFile,
               imagePaths.Values.ToArray(),
               rotates,
               widthArr,
               heightArr,
               ocrResults.Select(n => n.XmlText).ToArray(),
               PageCount,
               Config.GetMaskedFilters(),
               Config.GetMaskColor(),
               Config.GetHighlightFilters(),
               Config.GetHighlightPath(),
               langToDetermineFont,
               pdfPassword,
               1,
               overlayImage,
               false);

            Logger.Debug(isCreated ? "Successfully generated {0}" : "Failed to generate {0}", outFile);

            // The managed creator is released before the result is checked, so it is freed on
            // failure too.
            creator.DeletePdfCreator();
         }

         // On failure the temporary page images are left in place, since the cleanup below is not
         // reached.
         if (!isCreated) throw new BraravikException("Failed to generate Searchable Pdf {0}", ": PdfCreator.");

         // PDF/A conversion runs on the finished file only when a conformance level other than
         // None is configured.
         var pdfConformance = Config.GetPdfAConformance();
         if (pdfConformance != PdfAConformanceLevel.None)
            PdfHelper.ConvertToPdfA(outFile, pdfConformance);
         // The page images are removed on a background thread, and the instance switches to a new
         // folder name for later exports.
         RemoveTempFolderWithFiles(imagePaths);
         return true;
      }

      /// <summary>
      /// Writes the plain OCR text of every page to outFile, one entry per page in page order.
      /// </summary>
      public bool GenerateTxtFile(string outFile)
      {
         // PageCount is 0 when nothing is loaded or when loaded documents report no pages.
         if (PageCount == 0)
         {
            Logger.Warn("No documents/images are loaded.");
            throw new BraravikException("Failed to generate Text file {0}", "No documents/images are loaded.");
         }

         // Plain text only, with no JPG saving and no image extraction requested.
         var ocrConfig = new OCRConfig
         {
            isXml = false,
            saveJpg = false
         };
         var imagePaths = new SortedDictionary<int, string>();
         if (!OcrAllPages(out var ocrResults, ocrConfig, imagePaths))
         {
            Logger.Warn("Failed to OCR pages");
            throw new BraravikException("Failed to generate Text file {0}", "Failed to OCR pages");
         }

         var pureText = new string[PageCount];
         for (var i = 0; i < PageCount; i++)
            pureText[i] = ocrResults[i].PureText;

         // File.WriteAllLines ends each page text with a line break; a page whose text spans
         // several lines stays several lines.
         File.WriteAllLines(outFile, pureText);

         // Clears the files registered during OCR and moves the instance to a fresh temporary
         // folder.
         RemoveTempFolderWithFiles(imagePaths);

         return true;
      }

      /// <summary>
      ///    To generate the non searchable(rasterized image) Pdf we need to have the source files and pdfCreator does the
      ///    trick.
      /// </summary>
      /// <param name="outFile"></param>
      /// <param name="pdfPassword"></param>
      /// <param name="imageProcessing">To determine image needs to be preprocessed or not.</param>
      /// <param name="resolution">Non-image documents process resolution.</param>
      /// <returns></returns>
      public bool GeneratePdf(string outFile, string pdfPassword = "", bool imageProcessing = false,
         int resolution = 300)
      {
         // Builds an image-only PDF without OCR: each page is rendered, saved as JPG in the
         // temporary folder and passed to the PDF creator unrotated.
         if (PageCount == 0)
         {
            Logger.Warn("No documents/images are loaded.");
            throw new BraravikException("Failed to generate Pdf {0}", "No documents/images are loaded.");
         }

         // No orientation detection runs here, so every page is written with rotation "0".
         var rotates = new string[PageCount];
         for (var i = 0; i < rotates.Length; i++)
            rotates[i] = "0";
         var widthArr = new int[PageCount];
         var heightArr = new int[PageCount];
         var imagePaths = new SortedDictionary<int, string>();

         // Running index across all documents, used as JPG file name and as key in imagePaths, so
         // a 2-page PDF followed by one image gives 0, 1, 2.
         var pageIndex = 0;
         // The Ocr instance is only used for image processing inside SaveImagesToTemporaryFolder
         // when that is enabled.
         using (var ocr = new Ocr())
            foreach (var value in Documents)
               for (var j = 0; j < value.PageNumber; j++)
               {
                  BraravikImage img;

                  switch (value.Type)
                  {
                     case DocumentType.Pdf:
                        // For each PDF page a new reader is opened on the whole file at
                        // Constants.ScaleFactorRatio * resolution and page j is rendered from it;
                        // the pdfPassword argument is used, not the document's stored password.
                        var reader = DocLib.Instance.GetDocReader(value.DocumentPath, pdfPassword,
                           new PageDimensions(Constants.ScaleFactorRatio * resolution));
                        img = PdfConversion.Render(reader.GetPageReader(j)).ConvertBitmapToBraravikImage();
                        reader.Dispose();
                        break;
                     case DocumentType.Tiff:
                        // TIFF pages are read frame by frame from the file, j being the frame
                        // index.
                        img = Helper.ConvertTiffToBraravikImage(value.DocumentPath, j);
                        break;
                     case DocumentType.ImageFiles:
                        img = Helper.ConvertToBraravikImage(value.DocumentPath);
                        break;
                     case DocumentType.Office:
                        // Office pages go through RasterizePage, which renders under the shared
                        // Office semaphore and caps the recorded resolution.
                        var bitmap = RasterizePage(value, j, resolution, pdfPassword);
                        img = bitmap.ConvertBitmapToBraravikImage();
                        bitmap.Dispose();
                        break;
                     default:
                        // ImageData pages use the in-memory image, which stays with the document
                        // until Dispose.
                        img = value.Img;
                        break;
                  }

                  // Rotation 0; the isFromPdf flag is passed on to the JPG saving and image
                  // processing steps for PDF pages.
                  SaveImagesToTemporaryFolder(ocr, pageIndex, img, 0, imageProcessing, imagePaths,
                     value.Type == DocumentType.Pdf);

                  // The page size in the PDF comes from the rendered image, taken after saving so
                  // the buffer is still valid.
                  widthArr[pageIndex] = img.LWidth;
                  heightArr[pageIndex] = img.LHeight;
                  // Only buffers created in this loop are freed; ImageData pages keep their
                  // document-owned image.
                  if (value.Type != DocumentType.ImageData)
                     DeleteImage(img, ImageSources.Local);
                  pageIndex++;
               }

         Logger.Debug("Generating pdf: {0}", outFile);
         var pdfCreator = new PdfCreatorManaged();
         OnRaiseProgressEvent(new ProgressEvent(outFile, MethodBase.GetCurrentMethod()?.Name, 1));
         // Image paths are read in ascending page-index order, matching the width and height
         // arrays.
         var isCreated = pdfCreator.GenerateNonSearchablePdf(outFile, imagePaths.Values.ToArray(), rotates, widthArr,
            heightArr, PageCount, pdfPassword, false);
         Logger.Debug(isCreated ? "Successfully generated {0}" : "Failed to generate {0}", outFile);
         
         pdfCreator.DeletePdfCreator();
         if (!isCreated) throw new BraravikException("Failed to generate Pdf {0}", ": PdfCreator.");


         var pdfConformance = Config.GetPdfAConformance();
         if (pdfConformance != PdfAConformanceLevel.None)
            PdfHelper.ConvertToPdfA(outFile, pdfConformance);

         // Removes the page images synchronously and recursively; unlike the searchable export,
         // the folder name stays the same.
         Directory.Delete(TempImageFolder, true);

         return true;
      }

      /// <summary>
      ///    Process is based on a queue with page as items, each thread picks a page and processes it until the queue becomes
      ///    empty.
      /// </summary>
      /// <param name="ocringDetails"></param>
      /// <param name="OcrResults"></param>
      /// <param name="_imagePaths"></param>
      private void StartOcring(ConcurrentQueue<OcringDetail> ocringDetails, List<OcrResult> OcrResults,
         SortedDictionary<int, string> _imagePaths)
      {
         // One Ocr instance per worker thread, disposed when that worker stops.
         using (var ocr = new Ocr())
         {
            // Each worker keeps taking pages until the shared queue is empty, so the pages are
            // spread over however many workers run.
            while (!ocringDetails.IsEmpty)
            {
               OcringDetail ocringDetail = null;
               // TryDequeue can fail when another worker takes the last page between the IsEmpty
               // check and this call; the loop then checks again and ends.
               if (ocringDetails.TryDequeue(out ocringDetail))
               {
                  // In-memory images have no path, so they raise no progress event.
                  if (ocringDetail.Document.DocumentPath != null) 
                     OnRaiseProgressEvent(new ProgressEvent(ocringDetail.Document.DocumentPath,
                        MethodBase.GetCurrentMethod()?.Name, ocringDetail.Page + 1));
                  BraravikImage img;
                  var textInfo = string.Empty;
                  var pdfText = string.Empty;
                  IDocReader pdfReader = null;

                  // In-memory pages are used as they are; every other type is rasterized at
                  // Constants.OcrImageResolution.
                  if (ocringDetail.Document.Type == DocumentType.ImageData)
                  {
                     img = ocringDetail.Document.Img;
                  }
                  else
                  {
                     Bitmap image = null;
                     // In hybrid mode the overload that returns the PDF reader is used, so
                     // embedded text can be read from the same single-page document.
                     if (Config.GetHybrid())
                        image = RasterizePage(ocringDetail.Document, ocringDetail.Page, Constants.OcrImageResolution, out pdfReader, ocringDetail.Document.Password);
                     else
                        image = RasterizePage(ocringDetail.Document, ocringDetail.Page, Constants.OcrImageResolution, ocringDetail.Document.Password);

                     // The bitmap is copied into a BraravikImage and disposed at once; only the
                     // copy is kept until the end of the page.
                     img = image.ConvertBitmapToBraravikImage();
                     image.Dispose();
                  }

                  var rotationAngle = 0f;
                  var isTable = false;

                  // Hybrid mode detects the page angle first and uses it to read embedded PDF text
                  // instead of running OCR.
                  if (Config.GetHybrid())
                  {

                     // Only the angle is kept; the preprocessed image is released immediately.
                     ocr.GetOrientationAngle(img, Config.GetOcrLanguages(), out rotationAngle, out var preprocessImage);
                     ocr.ReleaseImage(ref preprocessImage);

                     // pdfReader is non-null only for PDF pages in hybrid mode.
                     if (pdfReader != null)
                     {
                        Helper.ExtractingTextFromPdf(out pdfText, ocringDetail.IsXml, 1, pdfReader, Convert.ToInt32(rotationAngle));

                        // In XML mode the text is reassembled into textInfo; in plain mode pdfText
                        // alone is non-empty, so OCR is skipped and XmlText is left empty.
                        if (!pdfText.Equals(string.Empty) && ocringDetail.IsXml) { Helper.ReassambleXmlResult(pdfText, Convert.ToInt32(rotationAngle), out textInfo); }
                        pdfReader.Dispose();
                     }
                  }

                  // OCR runs only when neither embedded text nor reassembled XML was obtained,
                  // which covers non-hybrid mode, non-PDF pages and PDFs without text.
                  if (textInfo.Equals(string.Empty) && pdfText.Equals(string.Empty))
                  {

                     var stopWatch = new Stopwatch();
                     stopWatch.Start();
                     
                     // The OCR engine also reports its own rotation angle and table flag, which
                     // replace the values from the hybrid step.
                     ocr.OcrImage(img, out var xmlText, out var pureText, out rotationAngle, out isTable,
                        Config.GetOcrLanguages(),
                        ocringDetail.IsXml, ocringDetail.ExtractImages, ocringDetail.IsXmlByWord, Config.GetAutoCorrectLanguage());

                     if (ocringDetail.IsXml == false && ocringDetail.IsXmlByWord == false) xmlText = pureText; // Need to set as the XMl because, both have to be same
                     stopWatch.Stop();
                  
                     // From here pdfText carries the plain text and textInfo the XML, whichever
                     // path produced them.
                     pdfText = pureText;
                     textInfo = xmlText;
                  }

                  // Image boxes are only requested when extraction is enabled; an empty list
                  // counts the same as none.
                  List<ImageBox> documentImages = null;
                  var isImgExtraction = false;
                  if (ocringDetail.ExtractImages)
                  {
                     var imageBoxes = ocr.GetImageBoxes();
                     documentImages = imageBoxes?.ToList();
                     isImgExtraction = documentImages != null && documentImages.Count > 0;
                  }

                  // Height and Width are the raster size of the page as processed, before any
                  // rotation is applied.
                  var ocrResult = new OcrResult
                  {
                     DocumentIndex = ocringDetail.DocumentIndex,
                     PageNo = ocringDetail.Page,
                     XmlText = textInfo,
                     PureText = pdfText,
                     RotationAngle = (int) rotationAngle,
                     IsTable = isTable,
                     Height = img.LHeight,
                     Width = img.LWidth,
                     ImageBoxes = isImgExtraction ? documentImages : null
                  };

                  // The shared List is appended to from every worker thread, so each Add is
                  // done under a lock.
                  lock (OcrResults)
                     OcrResults.Add(ocrResult);

                  // The single | on two bools has the same result as ||. Page images are saved
                  // when JPGs were requested or when images were found on the page.
                  if (ocringDetail.SaveJpg | isImgExtraction)
                  {
                     // With mask filters the page is redacted and saved by Helper.RedactingImage,
                     // which also fills _imagePaths; the lock keeps the shared dictionary from
                     // concurrent writes and runs one redaction at a time.
                     if (Config.GetMaskedFilters().Length > 0)
                        lock (_imagePaths)
                           Helper.RedactingImage(textInfo, Config.GetMaskedFilters(),
                           Config.GetMaskColor(),
                           img,
                           ocringDetail.PageIndex, TempImageFolder, _imagePaths, (int) rotationAngle);
                     else if (string.IsNullOrEmpty(ocringDetail.ModifiedImagePath))
                        // Not a modified image path, save the page the standard way.
                        SaveImagesToTemporaryFolder(ocr, ocringDetail.PageIndex, img, (int) rotationAngle,
                           ocringDetail.ImageProcessing, _imagePaths, 
                           ocringDetail.Document.Type == DocumentType.Pdf);
                     else
                        MoveImagesToTemporaryFolder(ocringDetail.ModifiedImagePath, ocringDetail.PageIndex, _imagePaths); // Command caller saved the modified image to this location.
                  }

                  // ImageData documents hand over their own Img here; it stays with the document
                  // and is freed in Dispose, so only images created here are freed now.
                  if (ocringDetail.Document.Type != DocumentType.ImageData)
                     DeleteImage(img, ImageSources.Local);
                  // A full collection after every page, so large page images are reclaimed before
                  // the next one is rendered.
                  GC.Collect();
               }
            }
         }
      }

      /// <summary>
      ///    Queue every page of the loaded documents and start the worker threads that OCR them.
      /// </summary>
      /// <param name="result"></param>
      /// <param name="ocrConfig"></param>
      /// <param name="_imagePaths">
      ///    Out parameter, to append result of page count and temporary file path for each pages of the
      ///    document.
      /// </param>
      /// <returns>Returns if Ocr is done properly.</returns>
      public bool OcrAllPages(out OcrResult[] result, OCRConfig ocrConfig, SortedDictionary<int, string> _imagePaths)
      {
         // Assumes Documents stay unchanged while the workers run, since page entries hold
         // references to them.
         var stopWatch = new Stopwatch();
         stopWatch.Start();
         Logger.Debug("Ocring all the loaded {0} pages", PageCount);

         // Shared by all workers; StartOcring appends to it under a lock in completion order, not
         // page order.
         var OcrResults = new List<OcrResult>();
         // The out parameter must be assigned up front; the sorted results replace this array at
         // the end.
         result = new OcrResult[PageCount];

         var threads = new List<Thread>();

         // SortedDictionary.Add throws on a duplicate key, so old entries are removed before pages
         // are saved under the same indexes again.
         if (ocrConfig.saveJpg)
            _imagePaths.Clear();

         var pageIndex = 0;
         // Each document is paired with its index, which is stored in every page entry and later
         // used to sort the results.
         foreach (var i in Documents.Select((value, i) => new {i, value}))
            for (var j = 0; j < i.value.PageNumber; j++)
            {
               var ocringDetail = new OcringDetail
               {
                  DocumentIndex = i.i,
                  IsXml = ocrConfig.isXml,
                  ExtractImages = ocrConfig.extractImages,
                  Page = j,
                  SaveJpg = ocrConfig.saveJpg,
                  PageIndex = pageIndex,
                  ImageProcessing = ocrConfig.imageProcessing,
                  ModifiedImagePath = i.value.ModifiedImagePath,
                  Document = i.value,
                  IsXmlByWord = ocrConfig.isXmlByWord
               };
               // OcringDetails is an instance field; the workers empty it, and after a failed run the
               // pages still queued are dropped below.
               OcringDetails.Enqueue(ocringDetail);
               // pageIndex is the running page index across all documents, for example 3 pages
               // then 2 pages give 0..4. It becomes the temporary JPG file name and the key in
               // _imagePaths, which keeps pages in order there.
               pageIndex++;
            }

         // Set by any worker that throws; each worker logs its own exception, and none is rethrown
         // to the caller.
         var failed = false;
         for (var i = 0; i < noOfThreads; i++)
         {
            // Each thread runs StartOcring over the same queue, result list and image path
            // dictionary.
            var thread = new Thread(input =>
            {
               try
               {
                  StartOcring(OcringDetails, OcrResults, _imagePaths);
               }
               catch (Exception e)
               {
                  Logger.Error(e, "Failed to OCR pages");
                  failed = true;
               }
            });
            thread.Start();
            threads.Add(thread);
         }

         // Join waits for every worker, so all results are in OcrResults before they are sorted.
         // The sort orders by PageNo and then by DocumentIndex; LINQ's OrderBy is stable, so the
         // final order is by document with pages in order inside each, e.g. (1,0), (0,1), (0,0)
         // becomes (0,0), (0,1), (1,0).
         foreach (var thread in threads) thread.Join();
         // Pages a failed worker left queued are dropped, so a later call does not OCR them again.
         if (failed)
            while (OcringDetails.TryDequeue(out _)) { }

         // After OCRing all the pages we again need to pick the results in ascending order.
         result = OcrResults.OrderBy(o => o.PageNo).OrderBy(d => d.DocumentIndex).ToArray();
         stopWatch.Stop();
         Logger.Debug("Finished {0} pages in {1} seconds", PageCount, stopWatch.ElapsedMilliseconds / 1000.0);

         // False when any worker failed; the results of the pages that did finish are still
         // returned in result.
         return !failed;
      }

      /// <summary>
      /// Crops every image region found by the last OCR call out of the page and adds each crop,
      /// with its position and size, to documentImages; the caller owns the created bitmaps.
      /// </summary>
      private void GetDocumentImages(Ocr ocr, BraravikImage image, ICollection<DocumentImage> documentImages,
         int rotation)
      {
         var imageBoxes = ocr.GetImageBoxes();
         if (imageBoxes == null || imageBoxes.Count == 0)
            return;

         // The page is turned to match the detected angle: 90 maps to a 270 degree clockwise turn,
         // 180 to 180 and 270 to 90; any other value leaves the page as it is.
         var angle = RotateFlipType.RotateNoneFlipNone;
         switch (rotation)
         {
            case 90:
               angle = RotateFlipType.Rotate270FlipNone;
               break;
            case 180:
               angle = RotateFlipType.Rotate180FlipNone;
               break;
            case 270:
               angle = RotateFlipType.Rotate90FlipNone;
               break;
         }

         // A Bitmap is built over the page buffer and rotated before cropping, so the box
         // coordinates are applied to the rotated page.
         var parentImage = Helper.GetBitmapFromPtr(image.ImageArray, image.LWidth, image.LHeight, image.LBitCount);
         parentImage.RotateFlip(angle);
         foreach (var imgBox in imageBoxes)
         {
            var height = imgBox.MaxY - imgBox.MinY;
            var width = imgBox.MaxX - imgBox.MinX;
            // Boxes with zero width or height are skipped, because a zero-sized Bitmap cannot be
            // created.
            if (height != 0 && width != 0)
            {
               var cropFrame = new Rectangle
               (
                  imgBox.MinX,
                  imgBox.MinY,
                  width,
                  height
               );

               //create a new blank image
               var imgPart = new Bitmap(width, height);
               using (var g = Graphics.FromImage(imgPart))
               {
                  //crop the image from given x, y, width, height
                  g.DrawImage(
                     parentImage,
                     new Rectangle(0, 0, imgPart.Width, imgPart.Height),
                     cropFrame,
                     GraphicsUnit.Pixel);
               }

               // Coordinates are the box's top-left corner in the rotated page.
               documentImages.Add(new DocumentImage
               {
                  Height = height,
                  Width = width,
                  Xcoordinate = imgBox.MinX,
                  Ycoordinate = imgBox.MinY,
                  Image = imgPart
               });
            }
         }

         // Only the page bitmap is disposed; the crops stay alive in documentImages.
         parentImage.Dispose();
      }


      /// <summary>
      /// Converts (Rasterizing) the given page to Bitmap(Image) from the given Document.
      /// </summary>
      /// <param name="doc"></param>
      /// <param name="page"></param>
      /// <param name="resolution"></param>
      /// <param name="pdfPassword"></param>
      /// <returns>Resultant bitmap of a page (source) of a document.</returns>
      public Bitmap RasterizePage(Document doc, int page, int resolution, string pdfPassword = "")
      {
         // Returns a new Bitmap for one zero-based page that the caller must dispose; any failure
         // is rethrown as a BraravikException with the message only.
         try
         {
            Bitmap image;
            switch (doc.Type)
            {
               case DocumentType.Pdf:
               {
                  // The PDF is unlocked with the password into bytes and split down to the
                  // requested page, so the reader renders that page as page 0.
                  var docbytes = DocLib.Instance.Unlock(doc.DocumentPath, pdfPassword);
                  var byt = DocLib.Instance.Split(docbytes, page, page);
                  // The render size is set by Constants.ScaleFactorRatio * resolution.
                  var reader = DocLib.Instance.GetDocReader(byt, pdfPassword, new PageDimensions(Constants.ScaleFactorRatio * resolution));
                  // The reader is disposed right after rendering; the overload below keeps it open
                  // instead.
                  image = PdfConversion.Render(reader.GetPageReader(0));
                  reader.Dispose();
                  break;
               }
               case DocumentType.Tiff:
                  image = Helper.RasterizeTiff(doc.DocumentPath, page, resolution);
                  break;
               case DocumentType.Office:
                  try
                  {
                     // The semaphore is static on OfficeDocument, so Office rendering is
                     // serialised across all instances and worker threads; finally releases it
                     // even when rendering throws.
                     OfficeDocument.Semaphore.Wait();
                     image = doc.OfficeDocument.Render(page);

                     // Only the recorded dpi is lowered to resolution; pixels are not resampled. A
                     // 600 dpi render with resolution 300 is tagged 300, while a 200 dpi image
                     // stays at 200.
                     var horizontalResolutions = image.HorizontalResolution > resolution ? resolution : image.HorizontalResolution;
                     var verticalResolutions = image.VerticalResolution > resolution ? resolution : image.VerticalResolution;

                     image.SetResolution(horizontalResolutions, verticalResolutions);
                  }
                  finally
                  {
                     OfficeDocument.Semaphore.Release();
                  }
                  break;
               default:
               {
                  // In-memory pages are converted from the document's image; other image files are
                  // opened from DocumentPath.
                  image = doc.Type == DocumentType.ImageData
                     ? Helper.ConvertBraravikImageToBitmap(doc.Img, false)
                     : new Bitmap(doc.DocumentPath);

                  var horizontalResolutions = image.HorizontalResolution > resolution ? resolution : image.HorizontalResolution;
                  var verticalResolutions = image.VerticalResolution > resolution ? resolution : image.VerticalResolution;
                  
                  image.SetResolution(horizontalResolutions, verticalResolutions);
                  break;
               }
            }

            return image;
         }
         catch (Exception e)
         {
            throw new BraravikException("Failed to Rasterize page {0}", e.Message);
         }
      }

      /// <summary>
      /// Same rendering as the overload above, but for PDF pages the single-page reader stays open
      /// and is returned in pdfDoc; the caller must dispose it. For every other type pdfDoc is
      /// null.
      /// </summary>
      public Bitmap RasterizePage(Document doc, int page, int resolution, out IDocReader pdfDoc, string pdfPassword = "")
      {
         try
         {
            // Set before the switch so non-PDF pages return a null reader.
            pdfDoc = null;
            Bitmap image;
            switch (doc.Type)
            {
               case DocumentType.Pdf:
                  {
                     byte[] docbytes = DocLib.Instance.Unlock(doc.DocumentPath, pdfPassword);
                     var byt = DocLib.Instance.Split(docbytes, page, page);
                     pdfDoc = DocLib.Instance.GetDocReader(byt, pdfPassword, new PageDimensions(Constants.ScaleFactorRatio * resolution));
                     // Rendered from the returned reader, which is not disposed here.
                     image = PdfConversion.Render(pdfDoc.GetPageReader(0));
                     break;
                  }
               case DocumentType.Tiff:
                  image = Helper.RasterizeTiff(doc.DocumentPath, page, resolution);
                  break;
               case DocumentType.Office:
                  try
                  {
                     OfficeDocument.Semaphore.Wait();
                     image = doc.OfficeDocument.Render(page);

                     var horizontalResolutions = image.HorizontalResolution > resolution ? resolution : image.HorizontalResolution;
                     var verticalResolutions = image.VerticalResolution > resolution ? resolution : image.VerticalResolution;

                     image.SetResolution(horizontalResolutions, verticalResolutions);
                  }
                  finally
                  {
                     OfficeDocument.Semaphore.Release();
                  }
                  break;
               default:
                  {
                     image = doc.Type == DocumentType.ImageData
                        ? Helper.ConvertBraravikImageToBitmap(doc.Img, false)
                        : new Bitmap(doc.DocumentPath);

                     var horizontalResolutions = image.HorizontalResolution > resolution ? resolution : image.HorizontalResolution;
                     var verticalResolutions = image.VerticalResolution > resolution ? resolution : image.VerticalResolution;

                     image.SetResolution(horizontalResolutions, verticalResolutions);
                     break;
                  }
            }

            return image;
         }
         catch (Exception e)
         {
            throw new BraravikException("Failed to Rasterize page {0}", e.Message);
         }
      }

      /// <summary>
      /// When replacing an image externally (rotating for an example) we need to have modified image file to be with application (in temporary Folder)
      /// </summary>
      /// <param name="srcPath">Original image which needs to be modified</param>
      /// <param name="pageNum"></param>
      /// <param name="_imagePaths"></param>
      private void MoveImagesToTemporaryFolder(string srcPath, int pageNum, SortedDictionary<int, string> _imagePaths)
      {
         // The file name is the global page index, the same scheme SaveImagesToTemporaryFolder
         // uses, so the PDF writers find the page by its key.
         var path = $"{TempImageFolder}\\{pageNum}{".jpg"}";
         try
         {
            // Moving takes the caller's file away from its original place; the copy below is tried
            // only when the move throws.
            File.Move(srcPath, path);
         }
         catch (Exception)
         {
            // Move failed, try copying instead.
            try
            {
               // File.Copy throws if the target exists, so a second attempt for the same page
               // index fails here.
               File.Copy(srcPath, path);
            }
            catch (Exception ex)
            {
               throw new BraravikException("Failed to retrieve modified image", ex.InnerException);
            }
         }

         // Add throws when this page index is already registered.
         lock (_imagePaths)
            _imagePaths.Add(pageNum, path);
         Logger.Trace("Saved page {0} to temporary file: {1}", pageNum, path);
      }

      /// <summary>
      /// Saves one page as JPG under its global page index and registers the path; image processing
      /// runs only when requested and at least one feature is configured.
      /// </summary>
      private void SaveImagesToTemporaryFolder(Ocr ocr, int pageNum, BraravikImage image, int rotation,
         bool imageProcessing, SortedDictionary<int, string> _imagePaths, bool isFromPdf = false)
      {
         var path = TempImageFolder + "\\" + pageNum + ".jpg";
         // The rotation argument is applied only on this path; the processed path saves the image
         // as returned by ProcessImage.
         if (!imageProcessing || Config.GetImageProcessFeatures() == 0)
         {
            Helper.SaveBitmapToJpg(image, path, isFromPdf, rotation);
         }
         else
         {
            try
            {
               // Runs the configured feature mask on the page and yields a new image, which is
               // freed below through the image processor.
               ocr.ProcessImage(image, Config.GetImageProcessFeatures(), out var processImage);
               var bitmap = Helper.GetBitmapFromPtr(processImage.ImageArray, processImage.LWidth, processImage.LHeight,
                  processImage.LBitCount);
               // Processed PDF pages are scaled down by Constants.ImageDivisor in both sides
               // before saving.
               if (isFromPdf)
               {
                  var pdfImageBitMap = new Bitmap(bitmap, new Size(bitmap.Width / Constants.ImageDivisor,
                     bitmap.Height / Constants.ImageDivisor));
                  pdfImageBitMap.Save(path, ImageFormat.Jpeg);
                  pdfImageBitMap.Dispose();
               }
               else
               {
                  bitmap.Save(path, ImageFormat.Jpeg);
               }

               // DeleteImage with ImageSources.ImageProcessing frees nothing, so the source page
               // buffer stays with the caller.
               DeleteImage(image, ImageSources.ImageProcessing);
               _imageProcessorManaged.DisposeImage(ref processImage);
               bitmap.Dispose();
            }
            catch (Exception e)
            {
               // The original page is saved as a fallback before throwing, but the exception
               // leaves this page out of _imagePaths.
               Helper.SaveBitmapToJpg(image, path, isFromPdf, rotation);
               throw new BraravikException("There was error occur during image process. Saving original instead. ",
                  e.InnerException);
            }
         }

         // Locked because several workers add pages to the same dictionary.
         lock (_imagePaths)
            _imagePaths.Add(pageNum, path);
         Logger.Trace("Saved page {0} to temporary file: {1}", pageNum, path);
      }

      /// <summary>
      /// Only images from ImageSources.Local have their buffer released with Marshal.FreeHGlobal;
      /// any other source is left alone.
      /// </summary>
      private static void DeleteImage(BraravikImage image, ImageSources source)
      {
         if (source == ImageSources.Local) Marshal.FreeHGlobal(image.ImageArray);
      }


      /// <summary>
      /// Releases what the loaded documents hold: PDF readers, Office documents and in-memory image
      /// buffers, each set to null or default afterwards so a second Dispose does not release them
      /// again.
      /// </summary>
      public void Dispose()
      {
         try
         {
            // Only PDF entries with a stored reader are disposed.
            var pdfDocument = Documents.Where(document => document.Type == DocumentType.Pdf)
               .Where(document => document.PdfDocument != null).ToArray();

            foreach (var doc in pdfDocument)
            {
               doc.PdfDocument.Dispose();
               doc.PdfDocument = null;
            }

            var officeDocument = Documents.Where(document => document.Type == DocumentType.Office)
               .Where(document => document.OfficeDocument != null).ToArray();

            foreach (var doc in officeDocument)
            {
               doc.OfficeDocument.Dispose();
               doc.OfficeDocument = null;
            }

            // An image equal to default(BraravikImage) has already been released and is skipped.
            var imageDocument = Documents.Where(document => document.Type == DocumentType.ImageData)
               .Where(document => !Equals(document.Img, default(BraravikImage))).ToArray();

            foreach (var doc in imageDocument)
            {
               DeleteImage(doc.Img, ImageSources.Local);
               doc.Img = default(BraravikImage);
            }

            // Deletes the image processor created in the constructor, so this instance cannot
            // process images afterwards.
            _imageProcessorManaged.Delete();
            Logger.Trace("Memory used before collection: {0:N0}", GC.GetTotalMemory(false));
            // Two collections run back to back, and the memory used before and after is logged at
            // trace level.
            GC.Collect();
            GC.Collect();
            Logger.Trace("Memory used after collection: {0:N0}", GC.GetTotalMemory(false));
         }
         catch (Exception ex)
         {
            throw new BraravikException("Failed to Dispose", ex.InnerException);
         }
      }

      /// <summary>
      /// Same crop as ZonalOcr, but the zone is read as MICR data; the full page size is passed
      /// along with the crop.
      /// </summary>
      public string GetMICR(int pageNum, ZoneImage zone, int documentIndex = 0)
      {
         Logger.Trace("Call Zone Ocr image function");
         try
         {
            var document = Documents[documentIndex];
            OnRaiseProgressEvent(new ProgressEvent(document.DocumentPath, MethodBase.GetCurrentMethod()?.Name, pageNum + 1));
            // Get raster image from the given page
            var originalImage = RasterizePage(document, pageNum, Constants.OcrImageResolution, document.Password);
            
            // As in ZonalOcr, the raster size is written back into the zone.
            zone.RasterWidth = originalImage.Width;
            zone.RasterHeight = originalImage.Height;
            
            var zoneFrame = new Rectangle
            (
               zone.CropX,
               zone.CropY,
               zone.CropWidth,
               zone.CropHeight
            );



            var imgPart = new Bitmap(zoneFrame.Width, zoneFrame.Height);

            using (var g = Graphics.FromImage(imgPart))
            {
               // Using the rasterize image, trim as Zone size
               //crop the image from given x, y, width, Height
               g.DrawImage(
                  originalImage,
                  new Rectangle(0, 0, imgPart.Width, imgPart.Height),
                  zoneFrame,
                  GraphicsUnit.Pixel);
            }

            var img = Helper.ConvertToBraravikImage(imgPart);

            var ocr = new Ocr();
            // The cropped BraravikImage owns its buffer and is freed after the call.
            ocr.GetMICRData(img, originalImage.Width, originalImage.Height, out var value);

            // Dispose the images
            originalImage.Dispose();
            imgPart.Dispose();
            DeleteImage(img, ImageSources.Local);

            return value;
         }
         catch (Exception e)
         {
            throw new BraravikException("Failed to identify Zone", e.InnerException);
         }
      }

      /// <summary>
      /// This function deletes the temporary images and folder on a seperate thread and hence frees up the main thread
      /// </summary>
      /// <param name="_imagePaths">paths of the temporary images</param>
      private void RemoveTempFolderWithFiles(SortedDictionary<int, string> _imagePaths)
      {
         // The current folder is captured before the name changes, because TempImageFolder points
         // to the new folder afterwards.
         var folder = TempImageFolder;
         // Later exports on this instance write to a fresh folder, apart from the one removed here.
         GenerateRandomFolderName();
         // Deletion runs on a separate thread, so the export returns without waiting for the files
         // to be removed.
         var thread = new Thread(input =>
            {
               foreach (var imgPath in _imagePaths) { File.Delete(imgPath.Value); }
               // Directory.Delete without recursion needs the folder to be empty, so every file in
               // it must be one of the listed paths.
               Directory.Delete(folder);
            });
         thread.Start();
      }

      /// <summary>
      /// This function returns the rotated image and angle by which the image is rotated
      /// </summary>
      /// <param name="rotatedImage">rotated image</param>
      /// <param name="rotationAngle">angle by which the image is rotated</param>
      /// <param name="pageNum">page number of the document</param>
      /// <param name="documentIndex">document index</param>
      public void GetOrientationAngle(out Bitmap rotatedImage, out float rotationAngle, int pageNum, int documentIndex = 0)
      {
         Logger.Trace("Call Get Orientation Angle");

         try
         {
            // pageNum is zero-based; the progress event reports it as pageNum + 1.
            var document = Documents[documentIndex];
            OnRaiseProgressEvent(new ProgressEvent(document.DocumentPath, MethodBase.GetCurrentMethod()?.Name, pageNum + 1));

            // Get raster image from the given page
            var originalImage = RasterizePage(document, pageNum, Constants.OcrImageResolution, document.Password);

            var img = Helper.ConvertToBraravikImage(originalImage);

            var ocr = new Ocr();
            // The engine returns both the detected angle and the page already rotated by it.
            ocr.GetOrientationAngle(img, Config.GetOcrLanguages(), out rotationAngle, out var rotatedBraravikImage);
            // The rotated page is converted into a new Bitmap for the caller, so both native
            // images can be released right after.
            rotatedImage = Helper.ConvertBraravikImageToBitmap(rotatedBraravikImage, false);
            // The input buffer came from the conversion above and is freed as a local image.
            DeleteImage(img, ImageSources.Local);
            ocr.ReleaseImage(ref rotatedBraravikImage);
            // Dispose the images
            originalImage.Dispose();

         }
         catch (Exception e)
         {
            throw new BraravikException("Unable to get orienation angle for the document:  " + e.Message, e.InnerException);
         }
      }

      /// <summary>
      /// One loaded source; Type decides which of PdfDocument, OfficeDocument, Img or DocumentPath
      /// is used.
      /// </summary>
      public class Document
      {
         public IDocReader PdfDocument; // Document = Pdf
         public OfficeDocument OfficeDocument; // Document = Office
         public BraravikImage Img; // Document = Image
         public DocumentType Type;
         public string DocumentPath; // Document = Image/Pdf/Tiffset
         /// <summary>
         /// Despite its name this holds the page count: 1 for single images, the frame count for
         /// TIFF and the reported page count for PDF and Office files.
         /// </summary>
         public int PageNumber; // Document = Image ~ Always has value 1, or fail to load
         /// <summary>
         /// When set, StartOcring moves or copies this file into the temporary folder as the page
         /// image instead of saving the rendered page.
         /// </summary>
         public string ModifiedImagePath; // Document = Image ,Useful if user already modified saved it to the temporary folder
         /// <summary>
         /// Used by the single-page calls and by StartOcring to unlock PDFs.
         /// </summary>
         public string Password = "";
      }

      /// <summary>
      /// One queued page: where it comes from (document, document index, page) and the OCR options
      /// that apply to it.
      /// </summary>
      public class OcringDetail
      {
         public int DocumentIndex;
         public BraravikImage Image;
         public bool IsXml;
         public bool ExtractImages;
         public int Page;
         public bool SaveJpg;
         /// <summary>
         /// Running index across all documents; it names the temporary JPG and is its key in the
         /// image path dictionary.
         /// </summary>
         public int PageIndex;
         public int Angle;
         public bool ImageProcessing;
         public string ModifiedImagePath;
         public Document Document;
         public bool IsXmlByWord;
      }

      /// <summary>
      /// A text fragment with its size, width and position, all stored as strings.
      /// </summary>
      public class ExtractedData
      {
         public string Text { get; set; }
         public string Fsize { get; set; }
         public string Width { get; set; }
         public string Posx { get; set; }
         public string Posy { get; set; }
      }
   }
}
