using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using BitMiracle.LibTiff.Classic;
using Braravik.Engine.Standard.Helpers;
using Braravik.Engine.Standard.Models;
using Braravik.Engine.Wrapper.Models;

namespace Braravik.Engine.Standard
{
   /// <summary>
   ///    The names the desktop client (ZallaLor.Client.UserControls) and the page providers (ZallaLor.Ui.Common) call, each on the engine method
   ///    that does that job.
   /// </summary>
   public partial class DocumentProcessor
   {
      public bool Open(string documentPath, string pdfPassword, bool prepend) => LoadDocument(documentPath, pdfPassword, prepend);

      public bool AddImage(string documentPath, string pdfPassword, bool prepend) => LoadDocument(documentPath, pdfPassword, prepend);

      public bool AddInputFile(string documentPath, string pdfPassword, bool prepend) => LoadDocument(documentPath, pdfPassword, prepend);

      public bool AddPage(Bitmap page, bool prepend) => LoadDocument(page, prepend);

      public bool PageScanned(Image page, bool prepend) => LoadDocument(page, prepend);

      public void Close() => Dispose();

      /// <summary>
      /// The page as loaded, before any processing: an in-memory page as it is held, any other page
      /// rasterised at the given resolution.
      /// </summary>
      public Bitmap GetOriginalPageImage(Document doc, int page, int resolution = 300)
      {
         return doc.Type == DocumentType.ImageData
            ? Helper.ConvertBraravikImageToBitmap(doc.Img)
            : RasterizePage(doc, page, resolution, doc.Password);
      }

      /// <summary>
      /// Writes the output that the file's extension names: searchable PDF, DOCX, XLSX, TXT or TIFF.
      /// </summary>
      public bool Save(string outFile)
      {
         switch (Path.GetExtension(outFile).ToLowerInvariant())
         {
            case ".pdf":
               return GenerateSearchablePdf(outFile, out _);
            case ".docx":
               return GenerateWord(outFile, out _);
            case ".xlsx":
               return GenerateExcel(outFile, out _);
            case ".txt":
               return GenerateTxtFile(outFile);
            case ".tif":
            case ".tiff":
               return SaveTiff(outFile, string.Empty, false, 100);
            default:
               throw new BraravikException("Failed to save {0}, extension not supported", Path.GetFileName(outFile));
         }
      }

      public bool SavePdf(string outFile, out OcrResult[] outResults, bool overlayImage, string pdfPassword, bool imageProcessing)
      {
         return GenerateSearchablePdf(outFile, out outResults, overlayImage, pdfPassword, imageProcessing);
      }

      /// <summary>
      /// Image PDF (searchable: the searchable PDF) converted to the given PDF/A level; the configured level is
      /// restored afterwards.
      /// </summary>
      public bool SavePdfA(string outFile, string pdfPassword, bool imageProcessing, int conformanceLevel, bool searchable = false)
      {
         var configured = Config.GetPdfAConformance();
         Config.SetPdfAConformance((PdfAConformanceLevel) conformanceLevel);
         try
         {
            return searchable
               ? GenerateSearchablePdf(outFile, out _, true, pdfPassword, imageProcessing)
               : GeneratePdf(outFile, pdfPassword, imageProcessing);
         }
         finally
         {
            Config.SetPdfAConformance(configured);
         }
      }

      public bool SaveDocx(string outFile, ref OcrResult[] outResults, string password)
      {
         return GenerateWord(outFile, out outResults, password);
      }

      public bool SaveText(string outFile, ref OcrResult[] outResults, string password) => GenerateTxtFile(outFile);

      /// <summary>
      /// The searchable PDF (image over the text) that a Qualeto upload takes.
      /// </summary>
      public bool SaveQualeto(string outFile, out OcrResult[] outResults, string pdfPassword)
      {
         return GenerateSearchablePdf(outFile, out outResults, true, pdfPassword);
      }

      /// <summary>
      /// The pages as a TIFF together with their OCR results.
      /// </summary>
      public bool SaveAnnotatedTif(string outFile, out OcrResult[] outResults, string password)
      {
         SaveTiff(outFile, password, false, 100);
         return OcrAllPages(out outResults, new OCRConfig {saveJpg = false}, new SortedDictionary<int, string>());
      }

      /// <summary>
      /// Writes every page into one multi-page JPEG-compressed TIFF with the given JPEG quality,
      /// processed first with the configured features when imageProcessing is set. TIFF has no
      /// password, so that argument is not used.
      /// </summary>
      public bool SaveTiff(string outFile, string password, bool imageProcessing, int quality)
      {
         if (PageCount == 0)
            throw new BraravikException("Failed to generate Tiff {0}", "No documents/images are loaded.");

         using (var tiff = Tiff.Open(outFile, "w"))
         {
            if (tiff == null)
               throw new BraravikException("Failed to generate Tiff {0}", outFile);
            var pageIndex = 0;
            foreach (var doc in Documents)
               for (var j = 0; j < doc.PageNumber; j++)
               {
                  var page = GetOriginalPageImage(doc, j);
                  if (imageProcessing && Config.GetImageProcessFeatures() != 0)
                     using (var processor = new ImageProcessor(page, false) {Config = Config})
                        processor.DoImageProcessing(out page, Config.GetImageProcessFeatures());

                  OnRaiseProgressEvent(new ProgressEvent(outFile, nameof(SaveTiff), pageIndex + 1));
                  WriteTiffPage(tiff, page, pageIndex++, PageCount, quality);
                  page.Dispose();
               }
         }

         return true;
      }

      private static void WriteTiffPage(Tiff tiff, Bitmap page, int pageIndex, int pageCount, int quality)
      {
         tiff.SetField(TiffTag.IMAGEWIDTH, page.Width);
         tiff.SetField(TiffTag.IMAGELENGTH, page.Height);
         tiff.SetField(TiffTag.SAMPLESPERPIXEL, 3);
         tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
         tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
         tiff.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
         tiff.SetField(TiffTag.COMPRESSION, Compression.JPEG);
         tiff.SetField(TiffTag.JPEGQUALITY, quality);
         tiff.SetField(TiffTag.ROWSPERSTRIP, page.Height);
         tiff.SetField(TiffTag.XRESOLUTION, page.HorizontalResolution);
         tiff.SetField(TiffTag.YRESOLUTION, page.VerticalResolution);
         tiff.SetField(TiffTag.RESOLUTIONUNIT, ResUnit.INCH);
         tiff.SetField(TiffTag.SUBFILETYPE, FileType.PAGE);
         tiff.SetField(TiffTag.PAGENUMBER, pageIndex, pageCount);

         var data = page.LockBits(new Rectangle(0, 0, page.Width, page.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
         var row = new byte[page.Width * 3];
         for (var y = 0; y < page.Height; y++)
         {
            Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
            // GDI+ rows are B, G, R; TIFF RGB wants R, G, B.
            for (var x = 0; x < row.Length; x += 3)
            {
               var blue = row[x];
               row[x] = row[x + 2];
               row[x + 2] = blue;
            }

            tiff.WriteScanline(row, y);
         }

         page.UnlockBits(data);
         tiff.WriteDirectory();
      }
   }
}
