/*
 * Drives DocumentProcessor end to end on pages generated in the Engine base class's temporary
 * folder. It loads PNG, TIFF, PDF and Office inputs, counts and rasterises pages, writes each
 * output format and reopens it with OpenXml or PdfSharp. It also checks the PDF/A profile and
 * metadata, native page jobs, redaction, OMR, error messages and OCR language data. Files are
 * written by one processor, which is disposed, and then read back by a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Braravik.Engine.Standard.Models;
using DocumentFormat.OpenXml.Packaging;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using Xunit;

namespace Braravik.Engine.Standard.Tests
{
    /// <summary>
    /// Inherits the per-test folder, the Page and File helpers and the English OCR data file that
    /// the engine checks for at start.
    /// </summary>
    public class DocumentProcessorTests : Engine
    {
        /// <summary>
        /// Counts pages with a fresh processor that is disposed on return, so the count comes from
        /// the file alone and not from the processor that wrote it.
        /// </summary>
        private static int Pages(string file)
        {
            using (var reader = new DocumentProcessor())
            {
                reader.LoadDocument(file);
                return reader.PageCount;
            }
        }

        [Fact]
        public void LoadsPngAndTiffAndRasterisesTheirPages()
        {
            // The black square spans 10 to 60 on both axes, so pixel (20, 20), checked later,
            // falls inside it.
            var png = Page("page.png", g => g.FillRectangle(Brushes.Black, 10, 10, 50, 50));
            var tiff = File("pages.tif");
            // Two copies of the page as bitmaps become a two-page TIFF; with the one-page PNG
            // opened first, the second processor counts 1 + 2 = 3 pages in two separately typed
            // documents.
            using (var processor = new DocumentProcessor())
            {
                processor.AddPage(new Bitmap(png), false);
                processor.AddPage(new Bitmap(png), false);
                Assert.True(processor.SaveTiff(tiff, "", false, 90));
            }

            using (var processor = new DocumentProcessor())
            {
                processor.Open(png, "", false);
                processor.AddImage(tiff, "", false);
                Assert.Equal(new[] { DocumentType.ImageFiles, DocumentType.Tiff }, processor.Documents.Select(d => d.Type).ToArray());
                Assert.Equal(3, processor.PageCount);
                using (var page = processor.GetOriginalPageImage(processor.Documents[0], 0))
                    Assert.Equal(Color.Black.ToArgb(), page.GetPixel(20, 20).ToArgb());
                // Page index 1 is the TIFF's second page; its centre lies far from the square in
                // the top-left corner, so it should be near white.
                using (var page = processor.RasterizePage(processor.Documents[1], 1, 300))
                    Assert.True(page.GetPixel(page.Width / 2, page.Height / 2).GetBrightness() > 0.9);
            }
        }

        [Fact]
        public void UpperCaseTiffExtensionLoadsEveryPage()
        {
            // Both the loading path and the static page count must treat .TIF like .tif and report
            // both pages.
            var tiff = File("PAGES.TIF");
            using (var processor = new DocumentProcessor())
            {
                processor.AddPage(new Bitmap(Page("a.png")), false);
                processor.AddPage(new Bitmap(Page("b.png")), false);
                Assert.True(processor.SaveTiff(tiff, "", false, 90));
            }

            Assert.Equal(2, Pages(tiff));
            Assert.Equal(2, DocumentProcessor.GetDocumentPages(tiff));
        }

        [Fact]
        public void WritesEachOutputThatOpensAgain()
        {
            // The two PNGs opened in turn give two pages, and each Save picks its writer from the
            // file extension; the PDF, TIFF, Word and Excel results are reopened below.
            using (var processor = new DocumentProcessor())
            {
                processor.Open(Page("a.png"), "", false);
                processor.Open(Page("b.png"), "", false);
                Assert.True(processor.GeneratePdf(File("image.pdf")));
                Assert.True(processor.Save(File("searchable.pdf")));
                Assert.True(processor.Save(File("pages.docx")));
                Assert.True(processor.Save(File("pages.xlsx")));
                Assert.True(processor.Save(File("pages.tiff")));
                Assert.True(processor.Save(File("pages.txt")));
            }

            Assert.Equal(2, Pages(File("image.pdf")));
            Assert.Equal(2, Pages(File("searchable.pdf")));
            Assert.Equal(2, Pages(File("pages.tiff")));
            using (var docx = WordprocessingDocument.Open(File("pages.docx"), false))
                Assert.NotNull(docx.MainDocumentPart.Document.Body);
            using (var xlsx = SpreadsheetDocument.Open(File("pages.xlsx"), false))
                Assert.Equal(2, xlsx.WorkbookPart.WorksheetParts.Count());
        }

        [Fact]
        public void PdfACarriesTheColourProfileAndMetadata()
        {
            using (var processor = new DocumentProcessor())
            {
                processor.Open(Page("a.png"), "", false);
                // The level is passed as an int; afterwards the configuration reads None again, so
                // a PDF/A save does not leave the setting on for later saves.
                Assert.True(processor.SavePdfA(File("a.pdf"), "", false, (int) PdfAConformanceLevel.PdfA2B));
                Assert.Equal(PdfAConformanceLevel.None, processor.Config.GetPdfAConformance());
            }

            var catalog = PdfReader.Open(File("a.pdf"), PdfDocumentOpenMode.Import).Internals.Catalog;
            var intent = catalog.Elements.GetArray("/OutputIntents").Elements.GetDictionary(0);
            var profile = intent.Elements.GetDictionary("/DestOutputProfile").Stream.UnfilteredValue;
            // An ICC profile carries the signature acsp at byte 36 and its own length big-endian
            // in the first four bytes; a 3144-byte profile would start 00 00 0C 48.
            Assert.Equal("acsp", System.Text.Encoding.ASCII.GetString(profile, 36, 4));
            Assert.Equal(profile.Length, (profile[0] << 24) | (profile[1] << 16) | (profile[2] << 8) | profile[3]);
            var xmp = System.Text.Encoding.UTF8.GetString(catalog.Elements.GetDictionary("/Metadata").Stream.Value);
            Assert.Contains("<pdfaid:part>2</pdfaid:part>", xmp);
            Assert.Contains("<pdfaid:conformance>B</pdfaid:conformance>", xmp);
        }

        [Fact]
        public void PagesHandedOverAsBitmapsGiveSearchablePdfAAndExcel()
        {
            // As the workspace's composition renderer hands them over: each page a bitmap, one save per processor.
            DocumentProcessor Bitmaps()
            {
                var processor = new DocumentProcessor();
                processor.AddPage(new Bitmap(Page("a.png")), false);
                processor.AddPage(new Bitmap(Page("b.png")), false);
                return processor;
            }

            // Collects the action name of every progress event during the PDF/A save; the test
            // expects the searchable PDF writer among them.
            var writers = new List<string>();
            using (var processor = Bitmaps())
            {
                processor.ProgressEvent += (sender, e) => writers.Add(e.Action);
                Assert.True(processor.SavePdfA(File("searchable.pdf"), "", false, (int) PdfAConformanceLevel.PdfA2B, true));
            }

            using (var processor = Bitmaps())
                Assert.True(processor.GenerateExcel(File("pages.xlsx"), out _));

            Assert.Contains("GenerateSearchablePdf", writers);
            Assert.Equal(2, Pages(File("searchable.pdf")));
            var catalog = PdfReader.Open(File("searchable.pdf"), PdfDocumentOpenMode.Import).Internals.Catalog;
            Assert.Contains("<pdfaid:part>2</pdfaid:part>",
                System.Text.Encoding.UTF8.GetString(catalog.Elements.GetDictionary("/Metadata").Stream.Value));
            using (var xlsx = SpreadsheetDocument.Open(File("pages.xlsx"), false))
                Assert.Equal(2, xlsx.WorkbookPart.WorksheetParts.Count());
        }

        [Fact]
        public void OfficeDocumentsRasteriseAtTheirPagesResolution()
        {
            // The Office inputs are empty files, yet loading and PDF generation are expected to
            // succeed with one page each, two in total.
            System.IO.File.WriteAllText(File("letter.docx"), "");
            System.IO.File.WriteAllText(File("sheet.xlsx"), "");
            using (var processor = new DocumentProcessor())
            {
                processor.AddInputFile(File("letter.docx"), "", false);
                processor.AddInputFile(File("sheet.xlsx"), "", false);
                Assert.True(processor.GeneratePdf(File("office.pdf")));
                // Rasterised at a requested 300 dpi, the sheet's page still reports 96 dpi, its
                // own resolution.
                using (var page = processor.RasterizePage(processor.Documents[1], 0, 300))
                    Assert.Equal(96f, page.HorizontalResolution);
            }

            Assert.Equal(2, Pages(File("office.pdf")));
        }

        [Fact]
        public void PageJobsRunThroughTheNativeEngine()
        {
            using (var processor = new DocumentProcessor())
            {
                processor.Open(Page("page.png"), "", false);
                // With the empty OCR data file and a blank page, full-page OCR gives only an empty
                // page element, and the zonal and MICR reads give empty strings.
                Assert.Equal("<text><page1></page1></text>", processor.OcrSinglePage(0, new OCRConfig()));
                Assert.Equal("", processor.ZonalOcr(0, new ZoneImage(0, 0, 100, 50, 600, 800)));
                Assert.Equal("", processor.GetMICR(0, new ZoneImage(0, 700, 600, 100, 600, 800)));
                // An upright page gives angle 0 and a corrected image of the source's size.
                processor.GetOrientationAngle(out var upright, out var angle, 0);
                Assert.Equal(0f, angle);
                Assert.Equal(new Size(600, 800), upright.Size);
            }
        }

        [Fact]
        public void RedactionPreviewComesBackAsAPage()
        {
            var config = new Configure();
            config.SetMaskedFilter("secret");
            // The static call needs no loaded document; with the masked filter set, it returns a
            // preview of the blank page that is more than half as wide as it is tall.
            Assert.True(DocumentProcessor.TestRedaction(new Bitmap(Page("page.png")), out var preview, false, config));
            Assert.True(preview.Width > preview.Height / 2);
        }

        [Fact]
        public void ZonalOmrTellsFilledFromUnfilled()
        {
            // The disc and the ring have the same 60-pixel size, and the ring is only a 3-pixel
            // outline, so the fill alone separates Filled from Unfilled.
            var page = Page("omr.png", g =>
            {
                g.FillEllipse(Brushes.Black, 100, 100, 60, 60);
                g.DrawEllipse(new Pen(Color.Black, 3), 300, 100, 60, 60);
            });
            using (var processor = new DocumentProcessor())
            {
                processor.Open(page, "", false);
                Assert.Equal("Filled", processor.ZonalOmr(0, new ZoneImage(80, 80, 100, 100, 600, 800)));
                Assert.Equal("Unfilled", processor.ZonalOmr(0, new ZoneImage(280, 80, 100, 100, 600, 800)));
            }
        }

        [Fact]
        public void MissingOrUnsupportedFilesGiveTheEngineError()
        {
            using (var processor = new DocumentProcessor())
            {
                // The message names the file without its folder, although the full path was
                // passed.
                var missing = Assert.ThrowsAny<Exception>(() => processor.AddInputFile(File("missing.pdf"), "", false));
                Assert.Equal("Unable to open the document: missing.pdf", missing.Message);
                Assert.ThrowsAny<Exception>(() => processor.LoadDocument(File("notes.odt")));
                processor.Open(Page("a.png"), "", false);
                // Save fails on an extension it has no writer for, even with a document loaded.
                var save = Assert.ThrowsAny<Exception>(() => processor.Save(File("out.odt")));
                Assert.Contains("extension not supported", save.Message);
            }
        }

        [Fact]
        public void EachLanguageNeedsItsOwnOcrData()
        {
            var config = new Configure();
            // No Polish data file is ever created, so selecting Polish fails; writing the empty
            // Dutch file first is enough for Dutch to be accepted.
            Assert.ThrowsAny<Exception>(() => config.SetOcrLanguages(OcrLanguage.Polish));
            OcrData("Dutch");
            config.SetOcrLanguages(OcrLanguage.Dutch);
        }
    }
}
