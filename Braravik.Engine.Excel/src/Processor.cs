/*
 * Builds an XLSX workbook from OCR page XML and later places cropped page images onto its sheets.
 * GenerateExcel reads each page's lines through ReadLines and groups them by the grid cell their
 * top-left corner maps to. It marks masked and highlighted words, then writes one sheet per page
 * with inline-string cells. The cell formats, gathered across all pages, go into one stylesheet
 * written after the last sheet. InsertImage must run afterwards on the same file, since it reopens
 * it and finds each sheet by the "Page N" name GenerateExcel gave it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using A = DocumentFormat.OpenXml.Drawing;
using Xdr = DocumentFormat.OpenXml.Drawing.Spreadsheet;
using Color = DocumentFormat.OpenXml.Spreadsheet.Color;
using Font = DocumentFormat.OpenXml.Spreadsheet.Font;
using FontSize = DocumentFormat.OpenXml.Spreadsheet.FontSize;
using Rectangle = System.Drawing.Rectangle;

namespace Braravik.Engine.Excel
{
    /// <summary>
    /// Writes the OCR pages into an XLSX workbook, one sheet per page ("Page N"). Each page is laid
    /// on the grid of Utils (24 x 104 cells portrait, 33 x 77 landscape) and every OCR line, or on
    /// table pages every split-line fragment, goes into the cell its top-left corner falls in.
    /// </summary>
    public class Processor
    {
        private readonly Utils _utils = new Utils();

        private class CellText
        {
            /// <summary>
            /// Each word with whether masking changed it. A masked word holds the masked text; any
            /// other word holds its original text.
            /// </summary>
            public readonly List<(string Word, bool Masked)> Words = new List<(string, bool)>();
            public bool Highlighted;
            /// <summary>
            /// The largest font size among the cell's lines. It starts at 0 until the first line
            /// raises it to at least 1.
            /// </summary>
            public double FontSize;
        }

        /// <summary>
        /// xmlPages, isTable, width and height are read in parallel by page index, so each needs an
        /// entry for every page. Colours are ARGB ints written as eight hex digits, e.g. -1 becomes
        /// "FFFFFFFF".
        /// </summary>
        public void GenerateExcel(string[] xmlPages, bool[] isTable, string outFile, int[] width, int[] height,
            string maskFilters, string highlightFilters, int maskColor, int highlightColor, string password)
        {
            var maskRgb = ((uint) maskColor).ToString("X8");
            // Cell formats are made per font size and highlight; format n + 1 is styles[n].
            var styles = new List<(double FontSize, bool Highlighted)>();

            using (var package = SpreadsheetDocument.Create(outFile, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = package.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                var sheets = workbookPart.Workbook.AppendChild(new Sheets());

                for (var p = 0; p < xmlPages.Length; p++)
                {
                    // A page counts as portrait only when it is strictly narrower than it is tall,
                    // so a square page gets the landscape grid.
                    var rowDenom = width[p] < height[p] ? Utils.PortraitRow : Utils.LandscapeRow;
                    // Image pixels to sheet pixels on the y axis: the page height spans rowDenom rows.
                    var yScale = (double) rowDenom * Utils.RowHeightPx / height[p];
                    // Rows, and the cells within each row, are kept in ascending numeric order,
                    // which is the order the worksheet requires.
                    var cells = new SortedDictionary<int, SortedDictionary<int, CellText>>();

                    foreach (var line in ReadLines(xmlPages[p], isTable[p]))
                    {
                        // row and col start at 1 and are passed by ref with the line's top-left
                        // corner. posy is the foot measured from the page bottom, so height - posy
                        // - fsize is the top measured from the page top: height 3300, posy 100 and
                        // fsize 40 give 3160.
                        int row = 1, col = 1;
                        Utils.GetRowAndColumn(line.colAxis, height[p] - line.rowAxis - line.fsize, width[p], height[p], ref row, ref col);
                        if (!cells.TryGetValue(row, out var rowCells))
                            cells.Add(row, rowCells = new SortedDictionary<int, CellText>());
                        if (!rowCells.TryGetValue(col, out var cell))
                            rowCells.Add(col, cell = new CellText());

                        var text = _utils.UnHTMLString(line.text);
                        var regexed = text;
                        if (!string.IsNullOrEmpty(maskFilters))
                            regexed = _utils.MaskingXmlContent(regexed, maskFilters);
                        if (!string.IsNullOrEmpty(highlightFilters))
                            regexed = _utils.HighlightXmlContent(regexed, highlightFilters);

                        var oriWords = text.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                        var newWords = regexed.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                        // Words are paired by index. A word is masked only if it differs from the
                        // original and IsMaskedString accepts it; if regexed has fewer words, the
                        // remaining originals count as unchanged. One highlighted word marks the
                        // whole cell, and that word keeps its original text, with the highlight
                        // shown as the cell fill.
                        for (var i = 0; i < oriWords.Length; i++)
                        {
                            var changed = i < newWords.Length && newWords[i] != oriWords[i];
                            var masked = changed && Utils.IsMaskedString(newWords[i]);
                            cell.Highlighted |= changed && !masked && Utils.IsHighlightedString(newWords[i]);
                            cell.Words.Add((masked ? newWords[i] : oriWords[i], masked));
                        }

                        // Text height on the sheet, kept within the cell by the ratio; half points.
                        var size = Math.Round(line.fsize * yScale * Utils.FontSizeAgainstCellHeightRatio * 2) / 2;
                        // The size is clamped to 1..MaxFontSize, and the cell keeps the largest
                        // size of its lines because a cell has one format. For example, fsize 41,
                        // yScale 0.5 and ratio 0.6 give 12.3, which doubles and rounds to 25, so
                        // 12.5.
                        cell.FontSize = Math.Max(cell.FontSize, Math.Min(Utils.MaxFontSize, Math.Max(1, size)));
                    }

                    var sheetData = new SheetData();
                    foreach (var rowCells in cells)
                    {
                        var row = new Row {RowIndex = (uint) rowCells.Key};
                        foreach (var cellText in rowCells.Value)
                        {
                            // styles is shared by all pages, so equal (size, highlight) pairs
                            // reuse one format. StyleIndex is the list index plus one because
                            // format 0 is the default CellFormat.
                            var style = (cellText.Value.FontSize, cellText.Value.Highlighted);
                            if (!styles.Contains(style))
                                styles.Add(style);
                            row.Append(new Cell
                            {
                                CellReference = Utils.ExcelColumnFromNumber(cellText.Key) + rowCells.Key,
                                DataType = CellValues.InlineString,
                                StyleIndex = (uint) styles.IndexOf(style) + 1,
                                InlineString = ToInlineString(cellText.Value, maskRgb)
                            });
                        }

                        sheetData.Append(row);
                    }

                    var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    // Sheet format properties come before sheetData and protection after it, as
                    // the schema orders them. The row height is in points, 0.75 per pixel at 96
                    // dpi, so 20 px gives 15 pt.
                    worksheetPart.Worksheet = new Worksheet(new SheetFormatProperties
                    {
                        DefaultColumnWidth = Utils.DefaultExcelColumnWidthIn,
                        DefaultRowHeight = Utils.RowHeightPx * 0.75,
                        CustomHeight = true
                    }, sheetData);
                    if (!string.IsNullOrEmpty(password))
                        worksheetPart.Worksheet.Append(new SheetProtection
                            {Password = HashPassword(password), Sheet = true, Objects = true, Scenarios = true});

                    // InsertImage finds the sheet by this one-based "Page N" name.
                    sheets.Append(new Sheet
                    {
                        Id = workbookPart.GetIdOfPart(worksheetPart),
                        SheetId = (uint) (p + 1),
                        Name = "Page " + (p + 1)
                    });
                }

                // The stylesheet is written once, after all pages, because styles is complete only
                // then.
                var highlightRgb = ((uint) highlightColor).ToString("X8");
                // Font 0 and format 0 are defaults, and fills 0 and 1 are the reserved None and
                // Gray125 fills. As a result, styles[n] gets font n + 1 and format n + 1.
                var fonts = new Fonts(NewFont(11));
                var fills = new Fills(new Fill(new PatternFill {PatternType = PatternValues.None}),
                    new Fill(new PatternFill {PatternType = PatternValues.Gray125}));
                var formats = new CellFormats(new CellFormat());
                // Each highlighted style appends its own solid fill and points FillId at it; the
                // other styles use fill 0.
                foreach (var style in styles)
                {
                    fonts.Append(NewFont(style.FontSize));
                    if (style.Highlighted)
                        fills.Append(new Fill(new PatternFill(new ForegroundColor {Rgb = highlightRgb})
                            {PatternType = PatternValues.Solid}));
                    formats.Append(new CellFormat
                    {
                        FontId = (uint) fonts.ChildElements.Count - 1,
                        FillId = style.Highlighted ? (uint) fills.ChildElements.Count - 1 : 0,
                        BorderId = 0,
                        FormatId = 0,
                        ApplyFont = true,
                        ApplyFill = style.Highlighted
                    });
                }

                workbookPart.AddNewPart<WorkbookStylesPart>().Stylesheet = new Stylesheet(fonts, fills,
                    new Borders(new Border()), new CellStyleFormats(new CellFormat()), formats);
            }
        }

        /// <summary>
        /// Crops the image boxes of each page from "&lt;tempImageFolder&gt;\&lt;page-1&gt;.jpg" and
        /// places them on that page's sheet at their place on the grid. The page image is deleted
        /// afterwards, as the Word exporter does.
        /// </summary>
        public void InsertImage(string outFile, int pageCount, Dictionary<int, PageDetailsWithImages> pages,
            string tempImageFolder)
        {
            using (var package = SpreadsheetDocument.Open(outFile, true))
            {
                var workbookPart = package.WorkbookPart;
                for (var page = 1; page <= pageCount; page++)
                {
                    // Pages without details or image boxes are skipped, and their page image is
                    // not deleted.
                    if (!pages.TryGetValue(page, out var details) || details.XlImageBoxes == null)
                        continue;

                    var sheet = workbookPart.Workbook.Descendants<Sheet>().First(s => s.Name == "Page " + page);
                    var worksheetPart = (WorksheetPart) workbookPart.GetPartById(sheet.Id);
                    // Each sheet gets one drawings part, created on first use and linked from the
                    // worksheet by a Drawing element.
                    var drawingsPart = worksheetPart.DrawingsPart;
                    if (drawingsPart == null)
                    {
                        drawingsPart = worksheetPart.AddNewPart<DrawingsPart>();
                        drawingsPart.WorksheetDrawing = new Xdr.WorksheetDrawing();
                        worksheetPart.Worksheet.Append(new Drawing {Id = worksheetPart.GetIdOfPart(drawingsPart)});
                    }

                    // Uses the same grid as GenerateExcel, scaled on both axes: page pixels times
                    // xScale or yScale give sheet pixels, which Pixel2EMU converts.
                    var portrait = details.Width < details.Height;
                    var xScale = (double) (portrait ? Utils.PortraitColumn : Utils.LandscapeColumn) *
                        Utils.ColumnWidthPx / details.Width;
                    var yScale = (double) (portrait ? Utils.PortraitRow : Utils.LandscapeRow) *
                        Utils.RowHeightPx / details.Height;

                    // Pages are one-based here while the image files are zero-based, so page 3
                    // reads "2.jpg".
                    var filePath = tempImageFolder + @"\" + (page - 1) + ".jpg";
                    // The image is disposed before File.Delete, because an Image from
                    // Image.FromFile keeps its file locked while it is open.
                    using (var pageImage = Image.FromFile(filePath))
                    {
                        foreach (var box in details.XlImageBoxes)
                        {
                            int w = box.MaxX - box.MinX, h = box.MaxY - box.MinY;
                            if (w <= 0 || h <= 0)
                                continue;

                            var imagePart = drawingsPart.AddImagePart(ImagePartType.Jpeg);
                            using (var crop = new Bitmap(w, h))
                            using (var stream = new MemoryStream())
                            {
                                using (var g = Graphics.FromImage(crop))
                                    g.DrawImage(pageImage, new Rectangle(0, 0, w, h),
                                        new Rectangle(box.MinX, box.MinY, w, h), GraphicsUnit.Pixel);
                                crop.Save(stream, ImageFormat.Jpeg);
                                // Save leaves the stream at its end, so it is rewound for
                                // FeedData.
                                stream.Position = 0;
                                imagePart.FeedData(stream);
                            }

                            // Drawing ids count up from 1 with the anchors already on the sheet,
                            // so each picture gets its own id and name.
                            var id = (uint) drawingsPart.WorksheetDrawing.ChildElements.Count + 1;
                            drawingsPart.WorksheetDrawing.Append(NewPicture(drawingsPart.GetIdOfPart(imagePart), id,
                                Utils.Pixel2EMU((int) (box.MinX * xScale)), Utils.Pixel2EMU((int) (box.MinY * yScale)),
                                Utils.Pixel2EMU((int) (w * xScale)), Utils.Pixel2EMU((int) (h * yScale))));
                        }
                    }

                    File.Delete(filePath);
                }
            }
        }

        /// <summary>
        /// Reads the OCR page XML (text &gt; page &gt; dline with space-separated text, width, fsize,
        /// posx and posy). A line stays whole; on a table page it is cut into fragments where
        /// its words lie apart, so each column lands in its own cell.
        /// </summary>
        private static List<DataRow> ReadLines(string xml, bool isTable)
        {
            var doc = new XmlDocument {XmlResolver = null};
            // Every & is escaped so that stray ampersands in OCR text still parse. An entity
            // already in the text, such as "&lt;", is therefore read as its literal characters.
            doc.LoadXml(xml.Replace("&", "&amp;"));
            var lines = new List<DataRow>();
            foreach (XmlNode pageNode in doc.DocumentElement.ChildNodes)
            {
                foreach (XmlNode dline in pageNode.ChildNodes)
                {
                    var words = Field(dline, "text").Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                    if (words.Length == 0)
                        continue;
                    // width and posx give one number per word, while fsize and posy are read by
                    // their first number only. A dline lacking fsize or posy makes [0] throw
                    // IndexOutOfRangeException.
                    var widths = Numbers(Field(dline, "width"));
                    var fsize = Numbers(Field(dline, "fsize"))[0];
                    var posx = Numbers(Field(dline, "posx"));
                    var posy = Numbers(Field(dline, "posy"))[0];

                    var pieces = words.Select((word, i) => new DataRow
                    {
                        text = word, fsize = fsize, width = widths[i], colAxis = posx[i],
                        colAxisEnd = posx[i] + widths[i], rowAxis = posy
                    }).ToList();
                    // On non-table pages the width is the sum of the word widths, without the gaps
                    // between them, while colAxisEnd is the end of the last word.
                    if (isTable)
                    {
                        var fragments = new List<DataRow>();
                        Utils.ReconstructSplitLine(pieces, ref fragments);
                        lines.AddRange(fragments);
                    }
                    else
                    {
                        lines.Add(new DataRow
                        {
                            text = string.Join(" ", words), fsize = fsize, width = pieces.Sum(x => x.width),
                            colAxis = posx[0], colAxisEnd = pieces.Last().colAxisEnd, rowAxis = posy
                        });
                    }
                }
            }

            return lines;
        }

        private static string Field(XmlNode dline, string name) => dline[name]?.InnerText.Trim() ?? "";

        /// <summary>
        /// Parsing uses the invariant culture, so "12.5" reads the same on any locale; an empty
        /// field gives an empty array.
        /// </summary>
        private static double[] Numbers(string text) => text
            .Split(new[] {' ', '\t', '\r', '\n'}, StringSplitOptions.RemoveEmptyEntries)
            .Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();

        /// <summary>
        /// The cell text; masked words become their own runs in the mask colour.
        /// </summary>
        private static InlineString ToInlineString(CellText cell, string maskRgb)
        {
            if (!cell.Words.Any(w => w.Masked))
                return new InlineString(new Text(string.Join(" ", cell.Words.Select(w => w.Word))));

            // Each word is its own run with the cell's font size, and masked words also take the
            // mask colour. Every word is followed by a preserved space, so the text ends with one.
            var inline = new InlineString();
            foreach (var (word, masked) in cell.Words)
            {
                var properties = new RunProperties(new FontSize {Val = cell.FontSize});
                if (masked)
                    properties.Append(new Color {Rgb = maskRgb});
                inline.Append(new Run(properties, new Text(word + " ") {Space = SpaceProcessingModeValues.Preserve}));
            }

            return inline;
        }

        private static Font NewFont(double size) =>
            new Font(new FontSize {Val = size}, new FontName {Val = "Calibri"});

        /// <summary>
        /// The picture is anchored at an absolute position, not to cells. The transform repeats the
        /// same offset and extent, and the image stretches to fill it with its aspect locked.
        /// </summary>
        private static Xdr.AbsoluteAnchor NewPicture(string relationshipId, uint id, long x, long y, long cx, long cy)
        {
            return new Xdr.AbsoluteAnchor(
                new Xdr.Position {X = x, Y = y},
                new Xdr.Extent {Cx = cx, Cy = cy},
                new Xdr.Picture(
                    new Xdr.NonVisualPictureProperties(
                        new Xdr.NonVisualDrawingProperties {Id = id, Name = "Picture " + id},
                        new Xdr.NonVisualPictureDrawingProperties(new A.PictureLocks {NoChangeAspect = true})),
                    new Xdr.BlipFill(new A.Blip {Embed = relationshipId}, new A.Stretch(new A.FillRectangle())),
                    new Xdr.ShapeProperties(
                        new A.Transform2D(new A.Offset {X = x, Y = y}, new A.Extents {Cx = cx, Cy = cy}),
                        new A.PresetGeometry(new A.AdjustValueList()) {Preset = A.ShapeTypeValues.Rectangle})),
                new Xdr.ClientData());
        }

        /// <summary>
        /// The sheet-protection password hash of the xlsx format (16 bits, four hex digits).
        /// </summary>
        private static string HashPassword(string password)
        {
            // Characters are read from last to first: each step rotates the 15-bit value left by
            // one and XORs in the character, and a final round XORs the length and 0xCE4B. For
            // example, "a" gives 0x61, then 0xC2 ^ 1 = 0xC3, then 0xCE88, written "CE88".
            var hash = 0;
            for (var i = password.Length - 1; i >= 0; i--)
                hash = (((hash >> 14) & 1) | ((hash << 1) & 0x7FFF)) ^ password[i];
            hash = (((hash >> 14) & 1) | ((hash << 1) & 0x7FFF)) ^ password.Length ^ 0xCE4B;
            return hash.ToString("X4");
        }
    }
}
