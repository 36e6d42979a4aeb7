/*
 * Runs Processor.GenerateExcel and InsertImage end to end on small OCR page strings (lines as
 * dline elements whose space-separated words pair up with the width, fsize, posx and posy lists).
 * Each test writes a workbook into its own temp folder, reopens it read-only with the Open XML SDK
 * and checks schema validity, the cell texts per sheet, masking, highlighting, protection or
 * images. It then deletes the folder. CellTexts is the shared reader that turns a named sheet back
 * into its cell texts in document order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Braravik.Engine.Excel;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using DocumentFormat.OpenXml.Validation;
using Xunit;
using Color = DocumentFormat.OpenXml.Spreadsheet.Color;

namespace Braravik.Engine.Excel.Tests
{
    public class ProcessorTests
    {
        // One line: "Total Amount" at the left, "42.00" far to the right (a second column).
        private const string Page =
            "<text><page1><dline1><text>Total Amount 42.00</text><width>90 120 80</width><fsize>30 30 30</fsize>" +
            "<posx>100 200 900</posx><posy>300 300 300</posy></dline1></page1></text>";

        /// <summary>
        /// Path.GetRandomFileName gives a fresh name under the temp folder, so tests never share or
        /// overwrite each other's output; FullName is the created folder's absolute path.
        /// </summary>
        private static string TempDir() =>
            Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        /// <summary>
        /// Finds the sheet by its tab name, follows its relationship id to the worksheet part and
        /// reads each cell's inline string, trimmed; a cell stored as a shared string or number has
        /// no InlineString and would throw a NullReferenceException here.
        /// </summary>
        private static string[] CellTexts(WorkbookPart workbook, string sheetName)
        {
            // Single throws if no sheet or more than one sheet has this name, so a wrong "Page N"
            // naming fails the test here.
            var sheet = workbook.Workbook.Descendants<Sheet>().Single(s => s.Name == sheetName);
            var worksheet = ((WorksheetPart) workbook.GetPartById(sheet.Id)).Worksheet;
            return worksheet.Descendants<Cell>().Select(c => c.InlineString.InnerText.Trim()).ToArray();
        }

        [Fact]
        public void GenerateExcel_OneSheetPerPage_TablePagesSplitLinesIntoCells()
        {
            var dir = TempDir();
            var outFile = Path.Combine(dir, "out.xlsx");

            // The flags {false, true} make only the second page a table page; with an empty mask
            // pattern and highlight text nothing is masked or highlighted, as the plain texts
            // asserted below show.
            new Processor().GenerateExcel(new[] {Page, Page}, new[] {false, true}, outFile, new[] {1240, 1240},
                new[] {1754, 1754}, "", "", -16777216, -256, "");

            using (var doc = SpreadsheetDocument.Open(outFile, false))
            {
                // An empty error list means the validator found nothing in the package that breaks
                // the Open XML schema it checks against.
                Assert.Empty(new OpenXmlValidator().Validate(doc));
                Assert.Equal(new[] {"Total Amount 42.00"}, CellTexts(doc.WorkbookPart, "Page 1"));
                // Traced from Page: "Total" spans x 100 to 190 and "Amount" 200 to 320, a gap of
                // 10, while "42.00" starts at 900, a gap of 580; the table page splits the line
                // only at the wide gap, giving two cells.
                Assert.Equal(new[] {"Total Amount", "42.00"}, CellTexts(doc.WorkbookPart, "Page 2"));
            }

            // Reached only when every assertion passed, since a failing Assert throws before this
            // line.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void GenerateExcel_KeepsTheLinesInTheirOrderFromThePageTop()
        {
            // posy counts from the page bottom, as the OCR gives it: the heading near the top, the footer near the bottom.
            const string page = "<text><page1><dline1><text>Heading</text><width>90</width><fsize>30</fsize><posx>100</posx>" +
                "<posy>1600</posy></dline1><dline2><text>Footer</text><width>90</width><fsize>30</fsize><posx>100</posx>" +
                "<posy>100</posy></dline2></page1></text>";
            var dir = TempDir();
            var outFile = Path.Combine(dir, "out.xlsx");

            // One non-table page with no mask, highlight or password, so each line becomes one
            // cell and only the row order is tested.
            new Processor().GenerateExcel(new[] {page}, new[] {false}, outFile, new[] {1240}, new[] {1754}, "", "", 0, 0, "");

            using (var doc = SpreadsheetDocument.Open(outFile, false))
                Assert.Equal(new[] {"Heading", "Footer"}, CellTexts(doc.WorkbookPart, "Page 1"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void GenerateExcel_MasksAMatchThatSpansATab()
        {
            // The tab stays inside the first space-separated word, so the words still pair up.
            const string page = "<text><page1><dline1><text>Total\tAmount due 42.00</text><width>90 120 80</width>" +
                "<fsize>30 30 30</fsize><posx>100 200 900</posx><posy>300 300 300</posy></dline1></page1></text>";
            var dir = TempDir();
            var outFile = Path.Combine(dir, "out.xlsx");

            // \s+ matches the tab, so the whole "Total\tAmount" is one match even though it is not
            // split on spaces.
            new Processor().GenerateExcel(new[] {page}, new[] {false}, outFile, new[] {1240}, new[] {1754},
                @"Total\s+Amount", "", -16777216, -256, "");

            using (var doc = SpreadsheetDocument.Open(outFile, false))
                Assert.Equal(new[] {"xxxxx\txxxxxx due 42.00"}, CellTexts(doc.WorkbookPart, "Page 1"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void GenerateExcel_MasksHighlightsAndProtectsSheets()
        {
            var dir = TempDir();
            var outFile = Path.Combine(dir, "out.xlsx");

            // The mask pattern matches "42.00" and the highlight text is "Total"; unchecked is
            // needed because both colour literals exceed int.MaxValue, and the mask colour comes
            // back below as the run's ARGB hex "FF102030".
            new Processor().GenerateExcel(new[] {Page}, new[] {true}, outFile, new[] {1240}, new[] {1754},
                @"\d+\.\d+", "Total", unchecked((int) 0xFF102030), unchecked((int) 0xFFFFFF00), "password");

            using (var doc = SpreadsheetDocument.Open(outFile, false))
            {
                Assert.Empty(new OpenXmlValidator().Validate(doc));
                var workbook = doc.WorkbookPart;
                // One page gives one worksheet; on this table page cells[0] is "Total Amount" and
                // cells[1] the amount.
                var cells = workbook.WorksheetParts.Single().Worksheet.Descendants<Cell>().ToArray();
                // The masked amount is a run in the mask colour; the highlighted cell gets a solid fill.
                var maskedRun = cells[1].InlineString.Elements<Run>().Single();
                Assert.Equal("xxxxx", maskedRun.Text.Text.Trim());
                Assert.Equal("FF102030", maskedRun.RunProperties.GetFirstChild<Color>().Rgb.Value);
                Assert.Equal("Total Amount", cells[0].InlineString.InnerText);
                // StyleIndex is a position in CellFormats and its FillId a position in Fills, so
                // this chain leads from the highlighted cell to the pattern fill whose foreground
                // colour is checked.
                var format = workbook.WorkbookStylesPart.Stylesheet.CellFormats.Elements<CellFormat>()
                    .ElementAt((int) cells[0].StyleIndex.Value);
                var fill = workbook.WorkbookStylesPart.Stylesheet.Fills.Elements<Fill>()
                    .ElementAt((int) format.FillId.Value).PatternFill;
                Assert.Equal("FFFFFF00", fill.ForegroundColor.Rgb.Value);
                // The xlsx sheet-protection hash of "password".
                Assert.Equal("83AF", workbook.WorksheetParts.Single().Worksheet
                    .GetFirstChild<SheetProtection>().Password.Value);
            }

            Directory.Delete(dir, true);
        }

        [Fact]
        public void InsertImage_PlacesCroppedImagesOnTheirPageSheet()
        {
            var dir = TempDir();
            var outFile = Path.Combine(dir, "out.xlsx");
            var processor = new Processor();
            // Two plain pages give two sheets, so the test can check that the image lands on the
            // second and nowhere else.
            processor.GenerateExcel(new[] {Page, Page}, new[] {false, false}, outFile, new[] {1240, 1240},
                new[] {1754, 1754}, "", "", 0, 0, "");
            // The engine writes page N as "<folder>\<N-1>.jpg".
            var pageImage = dir + @"\1.jpg";
            // Only the file needs to exist at the page's size; a blank 1240 x 1754 image matches
            // the Width and Height given for page 2.
            using (var bmp = new Bitmap(1240, 1754))
                bmp.Save(pageImage, ImageFormat.Jpeg);
            // Keys are page numbers from 1; page 1 has no image boxes, and page 2 has one box 200
            // pixels wide (100 to 300) and 100 high (400 to 500).
            var pages = new Dictionary<int, PageDetailsWithImages>
            {
                {1, new PageDetailsWithImages {Width = 1240, Height = 1754}},
                {
                    2, new PageDetailsWithImages
                    {
                        Width = 1240, Height = 1754,
                        XlImageBoxes = new List<XlImageBox> {new XlImageBox {MinX = 100, MaxX = 300, MinY = 400, MaxY = 500}}
                    }
                }
            };

            processor.InsertImage(outFile, 2, pages, dir);

            using (var doc = SpreadsheetDocument.Open(outFile, false))
            {
                Assert.Empty(new OpenXmlValidator().Validate(doc));
                var sheet = doc.WorkbookPart.Workbook.Descendants<Sheet>().Single(s => s.Name == "Page 2");
                var drawings = ((WorksheetPart) doc.WorkbookPart.GetPartById(sheet.Id)).DrawingsPart;
                // One image part and one anchor in the drawing: the single box becomes a single
                // picture on the sheet.
                Assert.Single(drawings.ImageParts);
                Assert.Single(drawings.WorksheetDrawing.ChildElements);
                // Page 1, with no boxes, got no drawings part at all, so only one worksheet has
                // one.
                Assert.Equal(1, doc.WorkbookPart.WorksheetParts.Count(w => w.DrawingsPart != null));
            }

            // The page image is gone after InsertImage, so the engine removes the page files it
            // read from the folder.
            Assert.False(File.Exists(pageImage));
            Directory.Delete(dir, true);
        }
    }
}
