/*
 * Builds a Word document that rebuilds pages from per-page XML text layouts and optional page
 * images, placing each text fragment and each cropped image at absolute page coordinates.
 * GenerateWord drives the flow: for each XML page it parses fragments with XmlInfo, optionally
 * rewrites them through the Normalizer mask and highlight routines, and hands each one to
 * PlaceTextAtPosition. PlaceTextAtPosition wraps the fragment in a borderless floating one-cell
 * table, and MaskHighlightProcess styles it word by word. Images for a page are cut from a JPEG on
 * disk by ExtractImagesFromFile and anchored into one placeholder paragraph by
 * PlaceImageAtCoordinate. Each page then closes its own section through CreateSectionProperties,
 * and a password, when given, adds a settings part before protection is applied.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using DocumentFormat.OpenXml;
using Anchor = DocumentFormat.OpenXml.Drawing.Wordprocessing.Anchor;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Drawing.Pictures;
using DocumentFormat.OpenXml.Drawing.Wordprocessing;
using DocumentFormat.OpenXml.Office2010.Word.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using BlipFill = DocumentFormat.OpenXml.Drawing.Pictures.BlipFill;
using BottomBorder = DocumentFormat.OpenXml.Wordprocessing.BottomBorder;
using Color = DocumentFormat.OpenXml.Wordprocessing.Color;
using Drawing = DocumentFormat.OpenXml.Wordprocessing.Drawing;
using FontSize = DocumentFormat.OpenXml.Wordprocessing.FontSize;
using FontSizeComplexScript = DocumentFormat.OpenXml.Wordprocessing.FontSizeComplexScript;
using GridColumn = DocumentFormat.OpenXml.Wordprocessing.GridColumn;
using Highlight = DocumentFormat.OpenXml.Wordprocessing.Highlight;
using InsideHorizontalBorder = DocumentFormat.OpenXml.Wordprocessing.InsideHorizontalBorder;
using InsideVerticalBorder = DocumentFormat.OpenXml.Wordprocessing.InsideVerticalBorder;
using LeftBorder = DocumentFormat.OpenXml.Wordprocessing.LeftBorder;
using NonVisualDrawingProperties = DocumentFormat.OpenXml.Drawing.Pictures.NonVisualDrawingProperties;
using NonVisualGraphicFrameDrawingProperties = DocumentFormat.OpenXml.Drawing.Wordprocessing.NonVisualGraphicFrameDrawingProperties;
using NonVisualPictureDrawingProperties = DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureDrawingProperties;
using NonVisualPictureProperties = DocumentFormat.OpenXml.Drawing.Pictures.NonVisualPictureProperties;
using Paragraph = DocumentFormat.OpenXml.Wordprocessing.Paragraph;
using ParagraphProperties = DocumentFormat.OpenXml.Wordprocessing.ParagraphProperties;
using Picture = DocumentFormat.OpenXml.Drawing.Pictures.Picture;
using Rectangle = System.Drawing.Rectangle;
using RightBorder = DocumentFormat.OpenXml.Wordprocessing.RightBorder;
using Run = DocumentFormat.OpenXml.Wordprocessing.Run;
using RunProperties = DocumentFormat.OpenXml.Wordprocessing.RunProperties;
using ShapeProperties = DocumentFormat.OpenXml.Drawing.Pictures.ShapeProperties;
using Table = DocumentFormat.OpenXml.Wordprocessing.Table;
using TableBorders = DocumentFormat.OpenXml.Wordprocessing.TableBorders;
using TableCell = DocumentFormat.OpenXml.Wordprocessing.TableCell;
using TableCellProperties = DocumentFormat.OpenXml.Wordprocessing.TableCellProperties;
using TableGrid = DocumentFormat.OpenXml.Wordprocessing.TableGrid;
using TableProperties = DocumentFormat.OpenXml.Wordprocessing.TableProperties;
using TableRow = DocumentFormat.OpenXml.Wordprocessing.TableRow;
using TableStyle = DocumentFormat.OpenXml.Wordprocessing.TableStyle;
using Text = DocumentFormat.OpenXml.Wordprocessing.Text;
using TopBorder = DocumentFormat.OpenXml.Wordprocessing.TopBorder;

namespace Braravik.Engine.Word
{

    /// <summary>
    /// Has no fields; every helper works only on the objects passed in or on the package opened
    /// inside GenerateWord.
    /// </summary>
    public class WordGenerator
    {
        /// <summary>
        /// Stores the bitmap as a new image part and appends to run2 a floating wp:anchor drawing
        /// that points at it. xCoordinate and yCoordinate are EMU offsets from the page's top-left
        /// corner, and imgWidth and imgHeight are EMU sizes (914400 EMU per inch). page and num
        /// only go into the picture names.
        /// </summary>
        private static void PlaceImageAtCoordinate(MainDocumentPart mainDoc, Bitmap bitmap, Run run2, string xCoordinate,
            string yCoordinate, long imgWidth, long imgHeight /*EMU*/, int page, int num)
        {
            // The bitmap is always re-encoded as JPEG, whatever its source format, so the part
            // type is fixed to match.
            var imagePart1 = mainDoc.AddImagePart(ImagePartType.Jpeg);
            // Counted after the part is added, so the first image gives 1, the second 2, and so
            // on. This number feeds both the docPr id and the hex AnchorId, e.g. 26 becomes
            // "0000001A".
            var drawingId = (uint) mainDoc.ImageParts.Count();
            // feed data to the image part
            using (var stream1 = new MemoryStream())
            {
                bitmap.Save(stream1, ImageFormat.Jpeg);
                stream1.Position = 0; // reset MemoryStream pointer (otherwise saved file will be 0kb)
                // FeedData copies the stream's bytes into the package part, so the MemoryStream
                // can be disposed as soon as the using block ends.
                imagePart1.FeedData(stream1);
            }

            var element = new Drawing();

            // A floating anchor rather than an inline picture. SimplePos false lets the positionH
            // and positionV children decide the place, BehindDoc false draws the picture in front
            // of text, and AllowOverlap lets several images on one page share space.
            var anchor1 = new Anchor
            {
                DistanceFromTop = (UInt32Value) 0U,
                DistanceFromBottom = (UInt32Value) 0U,
                DistanceFromLeft = (UInt32Value) 0U,
                DistanceFromRight = (UInt32Value) 0U,
                SimplePos = (BooleanValue) false,
                RelativeHeight = (UInt32Value) 0U,
                BehindDoc = (BooleanValue) false,
                Locked = (BooleanValue) false,
                LayoutInCell = (BooleanValue) true,
                AllowOverlap = (BooleanValue) true,
                EditId = "4D59BF2A",
                AnchorId = drawingId.ToString("X8")
            };

            // The schema requires simplePos even when SimplePos is false, in which case its 0,0
            // values are ignored.
            var simplePosition1 = new SimplePosition {X = 0L, Y = 0L};

            // Both offsets are measured from the page edge, not the margin. With the zero margins
            // set in CreateSectionProperties, the page corner and the text-area corner are the
            // same point.
            var horizontalPosition1 = new HorizontalPosition
                {RelativeFrom = HorizontalRelativePositionValues.Page};
            var positionOffset1 = new PositionOffset {Text = xCoordinate};

            horizontalPosition1.Append(positionOffset1);

            var verticalPosition1 = new VerticalPosition
                {RelativeFrom = VerticalRelativePositionValues.Page};
            var positionOffset2 = new PositionOffset {Text = yCoordinate};

            verticalPosition1.Append(positionOffset2);

            // Extent sets the frame size on the page. The same numbers are repeated in the
            // picture's Transform2D below, so the frame and the picture match.
            var extent1 = new Extent {Cx = imgWidth, Cy = imgHeight};
            var effectExtent1 = new EffectExtent
                {LeftEdge = 0L, TopEdge = 0L, RightEdge = 0L, BottomEdge = 0L};
            // WrapNone keeps body content from flowing around the image, so the text tables placed
            // on the same page are not pushed aside.
            var wrapNone1 = new WrapNone();
            // The docPr id is the count of image parts, and the pic:cNvPr id below is that count
            // + 65, so ids stay unique across pages.
            var docProperties1 = new DocProperties
            {
                Id = drawingId,
                Name = "Picture " + page + "Num" + num
            };
            // Holds the graphic frame locks; here only the aspect-ratio lock is set.
            var nonVisualGraphicFrameDrawingProperties1 = new NonVisualGraphicFrameDrawingProperties();

            // NoChangeAspect keeps the width-to-height ratio fixed when the picture is resized in
            // Word.
            var graphicFrameLocks1 = new GraphicFrameLocks {NoChangeAspect = true};
            graphicFrameLocks1.AddNamespaceDeclaration("a",
                "http://schemas.openxmlformats.org/drawingml/2006/main");

            nonVisualGraphicFrameDrawingProperties1.Append(graphicFrameLocks1);

            var graphic1 = new Graphic();
            graphic1.AddNamespaceDeclaration("a",
                "http://schemas.openxmlformats.org/drawingml/2006/main");

            // This URI marks the graphic data as holding a pic:pic picture element, which is what
            // consumers look for to render it as an image.
            var graphicData1 = new GraphicData
            {
                Uri = "http://schemas.openxmlformats.org/drawingml/2006/picture"
            };

            var picture1 = new Picture();
            picture1.AddNamespaceDeclaration("pic",
                "http://schemas.openxmlformats.org/drawingml/2006/picture");

            var nonVisualPictureProperties1 = new NonVisualPictureProperties();
            // Gives the picture its own id and the same name as the docPr above.
            var nonVisualDrawingProperties1 = new NonVisualDrawingProperties
            {
                Id = drawingId + 65,
                Name = "Picture " + page + "Num" + num
            };
            var nonVisualPictureDrawingProperties1 = new NonVisualPictureDrawingProperties();

            nonVisualPictureProperties1.Append(nonVisualDrawingProperties1);
            nonVisualPictureProperties1.Append(nonVisualPictureDrawingProperties1);

            var blipFill1 = new BlipFill();

            // Embed carries the relationship id of the image part added at the top. It is the only
            // link from the drawing to the JPEG bytes, so this must use the part created in this
            // call.
            var blip1 = new Blip
            {
                Embed = mainDoc.GetIdOfPart(imagePart1),
                CompressionState = BlipCompressionValues.Print
            };

            var blipExtensionList1 = new BlipExtensionList();

            // This GUID-named extension carries the Office 2010 a14:useLocalDpi setting, which is
            // set to false here.
            var blipExtension1 = new BlipExtension
                {Uri = "{28A0092B-C50C-407E-A947-70E740481C1C}"};

            var useLocalDpi1 = new DocumentFormat.OpenXml.Office2010.Drawing.UseLocalDpi {Val = false};
            useLocalDpi1.AddNamespaceDeclaration("a14",
                "http://schemas.microsoft.com/office/drawing/2010/main");

            blipExtension1.Append(useLocalDpi1);

            blipExtensionList1.Append(blipExtension1);

            blip1.Append(blipExtensionList1);
            // Stretch with an empty FillRectangle scales the image to fill the whole frame, so the
            // cropped bitmap is shown at imgWidth by imgHeight whatever its pixel size.
            var stretch1 = new Stretch();
            var fillRectangle1 = new FillRectangle();

            stretch1.Append(fillRectangle1);

            blipFill1.Append(blip1);
            blipFill1.Append(stretch1);

            var shapeProperties1 = new ShapeProperties();

            // Transform2D sizes the picture inside its frame; offset 0,0 keeps it at the frame's
            // corner.
            var transform2D1 = new Transform2D();
            var offset1 = new Offset {X = 0L, Y = 0L};
            var extents1 = new Extents {Cx = imgWidth, Cy = imgHeight};

            transform2D1.Append(offset1);
            transform2D1.Append(extents1);
            // The picture is drawn in a plain rectangle shape with no adjustment values.
            var presetGeometry1 = new PresetGeometry
                {Preset = ShapeTypeValues.Rectangle};
            var adjustValueList1 = new AdjustValueList();

            presetGeometry1.Append(adjustValueList1);

            shapeProperties1.Append(transform2D1);
            shapeProperties1.Append(presetGeometry1);

            picture1.Append(nonVisualPictureProperties1);
            picture1.Append(blipFill1);
            picture1.Append(shapeProperties1);

            graphicData1.Append(picture1);

            graphic1.Append(graphicData1);
            // The wp14 relative-size elements use 0 percent, so the fixed Extent above stays in
            // force. They are appended after the graphic because they are anchor extensions that
            // come last.
            var relativeWidth1 = new RelativeWidth
                {ObjectId = SizeRelativeHorizontallyValues.Margin};
            var percentageWidth1 = new PercentageWidth {Text = "0"};

            relativeWidth1.Append(percentageWidth1);
            var relativeHeight1 = new RelativeHeight
                {RelativeFrom = SizeRelativeVerticallyValues.Margin};
            var percentageHeight1 = new PercentageHeight {Text = "0"};

            relativeHeight1.Append(percentageHeight1);

            // Children go into the anchor in the sequence the wp:anchor schema fixes: simple
            // position, horizontal and vertical position, extent, effect extent, wrap, docPr,
            // frame properties, graphic.
            anchor1.Append(simplePosition1);
            anchor1.Append(horizontalPosition1);
            anchor1.Append(verticalPosition1);
            anchor1.Append(extent1);
            anchor1.Append(effectExtent1);
            anchor1.Append(wrapNone1);
            anchor1.Append(docProperties1);
            anchor1.Append(nonVisualGraphicFrameDrawingProperties1);
            anchor1.Append(graphic1);
            anchor1.Append(relativeWidth1);
            anchor1.Append(relativeHeight1);

            element.Append(anchor1);

            // GenerateWord passes the same run for every image of a page, so all of that page's
            // drawings end up in one run of the placeholder paragraph.
            run2.Append(element);
        }

        /// <summary>
        /// Adds to the body a one-row, one-cell table anchored to the page at posx, posy, holding
        /// one paragraph of text. Positions and row height are in twentieths of a point, as
        /// WordprocessingML uses for these values. tblWidth becomes the grid column width. fontSize
        /// is a half-point value written to both sz and szCs. When isRegex is true, the text is
        /// built word by word from regexedText and oriText through MaskHighlightProcess; otherwise
        /// oriText goes into one plain run.
        /// </summary>
        private static void PlaceTextAtPosition(ref Body body1, int posx, int posy, int tblHeight,
            string tblWidth, string fontSize, bool isRegex, string regexedText, string oriText,
            string maskColor, string highlightColor)
        {
            var table1 = new Table();

            var tableProperties1 = new TableProperties();
            var tableStyle1 = new TableStyle {Val = "TableGrid"};
            var tableLook1 = new TableLook
            {
                Val = "04A0",
                FirstRow = true,
                LastRow = false,
                FirstColumn = true,
                LastColumn = false,
                NoHorizontalBand = false,
                NoVerticalBand = true
            };
            // Anchoring both axes to the page turns this into a floating table placed at an
            // absolute point, independent of the paragraphs around it in the body.
            var tablePositionProperties1 = new TablePositionProperties
            {
                VerticalAnchor =
                    VerticalAnchorValues.Page,
                HorizontalAnchor =
                    HorizontalAnchorValues.Page,
                TablePositionX = posx,
                TablePositionY = posy
            };
            // An auto table width with value 0 leaves the grid column width below to decide how
            // wide the table is.
            var tableWidth1 = new TableWidth {Width = "0", Type = TableWidthUnitValues.Auto};
            // All six borders are set to none, so the table frame is invisible and only its text
            // shows.
            var tableBorders1 = new TableBorders();
            var topBorder1 = new TopBorder
            {
                Val = BorderValues.None,
                Color = "auto",
                Size = 0U,
                Space = 0U
            };
            var leftBorder1 = new LeftBorder
            {
                Val = BorderValues.None,
                Color = "auto",
                Size = 0U,
                Space = 0U
            };
            var bottomBorder1 = new BottomBorder
            {
                Val = BorderValues.None,
                Color = "auto",
                Size = 0U,
                Space = 0U
            };
            var rightBorder1 = new RightBorder
            {
                Val = BorderValues.None,
                Color = "auto",
                Size = 0U,
                Space = 0U
            };
            var insideHorizontalBorder1 = new InsideHorizontalBorder
            {
                Val = BorderValues.None,
                Color = "auto",
                Size = 0U,
                Space = 0U
            };
            var insideVerticalBorder1 = new InsideVerticalBorder
            {
                Val = BorderValues.None,
                Color = "auto",
                Size = 0U,
                Space = 0U
            };

            tableBorders1.Append(topBorder1);
            tableBorders1.Append(leftBorder1);
            tableBorders1.Append(bottomBorder1);
            tableBorders1.Append(rightBorder1);
            tableBorders1.Append(insideHorizontalBorder1);
            tableBorders1.Append(insideVerticalBorder1);

            tableProperties1.Append(tableStyle1);
            tableProperties1.Append(tablePositionProperties1);
            tableProperties1.Append(tableWidth1);
            tableProperties1.Append(tableBorders1);
            tableProperties1.Append(tableLook1);

            var tableGrid1 = new TableGrid();
            // The single grid column carries the only concrete width; both the table and the cell
            // are auto-width.
            var gridColumn1 = new GridColumn {Width = tblWidth};

            tableGrid1.Append(gridColumn1);

            var tableRow1 = new TableRow();

            var tableRowProperties1 = new TableRowProperties();
            // An exact height stops the row from growing to fit its text. Content taller than the
            // row is clipped, which keeps each fragment inside its own slot on the page.
            var tableRowHeight1 =
                new TableRowHeight {Val = (UInt32Value) (uint) tblHeight, HeightType = HeightRuleValues.Exact};

            tableRowProperties1.Append(tableRowHeight1);

            var tableCell1 = new TableCell();

            var tableCellProperties1 = new TableCellProperties();
            // The cell width is auto, like the table width, so the grid column decides it.
            var tableCellWidth1 = new TableCellWidth {Width = "0", Type = TableWidthUnitValues.Auto};

            tableCellProperties1.Append(tableCellWidth1);

            var paragraph1 = new Paragraph();

            var paragraphProperties1 = new ParagraphProperties();

            // Both strings are split on single spaces and paired by index, so regexedText must
            // have at least as many words as oriText. For example, "alpha beta" pairs word 0 with
            // word 0 and word 1 with word 1.
            var splitRegex1 = Regex.Split(regexedText, " ");
            var splitOriText1 = Regex.Split(oriText, " ");
            // When isRegex is true, run3 gets nothing, but it is still appended to the paragraph
            // after the word runs.
            var run3 = new DocumentFormat.OpenXml.Wordprocessing.Run();
            // The non-short-circuit & is harmless here; the loop only runs when isRegex is true.
            // Each word goes into its own run, with its own properties and text.
            for (int i = 0; i < splitRegex1.Length & isRegex; i++)
            {
                // Properties, size elements and the run are created fresh for each word, because
                // an OpenXML element can have only one parent and each run needs its own copies.
                var runProperties3 = new DocumentFormat.OpenXml.Wordprocessing.RunProperties();

                // Font size 
                var fontSize3 = new FontSize {Val = fontSize};
                var fontSizeComplexScript3 = new FontSizeComplexScript {Val = fontSize};

                var wordRun = new DocumentFormat.OpenXml.Wordprocessing.Run();
                MaskHighlightProcess(wordRun, runProperties3, i, splitRegex1, splitOriText1, maskColor, highlightColor,
                    fontSize3, fontSizeComplexScript3);
                paragraph1.Append(wordRun);
            }

            // With no masking or highlighting, the whole original text goes into run3 as a single
            // run that sets only the font size.
            if (!isRegex)
            {
                var runProperties =
                    new DocumentFormat.OpenXml.Wordprocessing.RunProperties();

                var fontSize4 = new FontSize {Val = fontSize};
                var fontSizeComplexScript4 = new FontSizeComplexScript {Val = fontSize};

                runProperties.Append(fontSize4);
                runProperties.Append(fontSizeComplexScript4);

                // Without Space preserve on this Text, leading or trailing spaces in oriText may
                // be dropped when the document is read.
                var text3 = new Text("");
                text3.Text = oriText;

                run3.Append(runProperties);
                run3.Append(text3);
            }

            // PrependChild puts pPr ahead of any word runs already appended, because the paragraph
            // properties must be the paragraph's first child.
            paragraph1.PrependChild(paragraphProperties1);
            paragraph1.Append(run3);

            tableCell1.Append(tableCellProperties1);
            tableCell1.Append(paragraph1);

            tableRow1.Append(tableRowProperties1);
            tableRow1.Append(tableCell1);

            table1.Append(tableProperties1);
            table1.Append(tableGrid1);
            table1.Append(tableRow1);


            // Each call appends one table directly to the body. Fragments therefore sit in the
            // body in the order GenerateWord visits them, but where they print comes only from the
            // table position.
            body1.Append(table1);
        }

        /// <summary>
        /// Fills one run for the word at index, choosing its colour, highlight and visible text by
        /// comparing regexText[index] with oriStrings[index], and then appends the size elements it
        /// was given. A word counts as masked or highlighted only when it differs from the original
        /// and the matching Normalizer check accepts it. The mask check runs first, so a word that
        /// both checks accept is treated as masked.
        /// </summary>
        private static void MaskHighlightProcess(Run run, RunProperties runProperties1, int index, string[] regexText,
            string[] oriStrings, string maskColor, string highlightcolor, FontSize fontSize1,
            FontSizeComplexScript fontSizeComplexScript1)
        {
            Text text3;

            // masked & highlighted 
            if (oriStrings[index] != regexText[index] && Normalizer.IsMaskedString(regexText[index]))
            {
                runProperties1.Append(new Color {Val = maskColor});

                // A masked word shows the rewritten text from regexText in maskColor. Every branch
                // adds a trailing space kept by Space preserve, since words sit in separate runs
                // and would otherwise touch.
                text3 = new Text(regexText[index] + " ") {Space = SpaceProcessingModeValues.Preserve};
            }
            else if (oriStrings[index] != regexText[index] && Normalizer.IsHighlightedString(regexText[index]))
            {
                runProperties1.Append(new Color {Val = "000000"});

                Highlight highLight;

                // Enum.TryParse is case-sensitive here, so highlightcolor must match a member name
                // exactly; "green", for example, fails. Any failure falls back to yellow.
                if (Enum.TryParse(highlightcolor, out HighlightColorValues hAlightColor))
                {
                    highLight = new Highlight {Val = hAlightColor};
                }
                else
                {
                    highLight = new Highlight {Val = HighlightColorValues.Yellow};
                }

                runProperties1.Append(highLight);

                // Unlike the masked branch, this shows the original word; the rewritten form only
                // decides that the word gets highlighted.
                text3 = new Text(oriStrings[index] + " ") {Space = SpaceProcessingModeValues.Preserve};
            }
            else
            {
                // Words left unchanged get black text and an explicit "none" highlight.
                runProperties1.Append(new Color {Val = "000000"});

                var highlight = new Highlight {Val = HighlightColorValues.None};
                runProperties1.Append(highlight);

                text3 = new Text(oriStrings[index] + " ") {Space = SpaceProcessingModeValues.Preserve};
            }

            // These size objects are attached here to the run's properties, so the caller must
            // pass new FontSize instances on every call.
            runProperties1.Append(fontSize1);
            runProperties1.Append(fontSizeComplexScript1);
            run.Append(runProperties1);
            run.Append(text3);
        }

        /// <summary>
        /// XML parsing 
        /// </summary>
        /// <param name="xmlElement"></param>
        /// <param name="dataRow"></param>
        private static void XmlInfo(string xmlElement, ref List<TextData> dataRow)
        {
            // With XmlResolver set to null, the parser does not fetch external DTDs or entities
            // referenced by the input.
            XmlDocument doc = new XmlDocument { XmlResolver = null };
            Normalizer utils = new Normalizer();
            // The string goes through Normalizer.ReplaceSpecialChars before parsing. LoadXml
            // throws an XmlException if the result is not well-formed.
            doc.LoadXml(utils.ReplaceSpecialChars(xmlElement)); //load the xmlelement string to XMLdoc 
            XmlNodeList parentNode = doc.DocumentElement?.ChildNodes;
            if (parentNode == null)
            {
                System.Environment.Exit(1);
            }

            // extract the metadata in each <text></text> element
            foreach (XmlNode textNode in parentNode)
            {
                // The layout is three levels deep: root, its children, then line nodes whose child
                // elements carry the values. Other element names are ignored, and a later
                // duplicate element overwrites an earlier one.
                foreach (XmlNode line in textNode)
                {
                    // Every field starts empty for each line, so values never carry over from one
                    // line to the next.
                    string text = "";
                    string fontSizes = "";
                    string width = "";
                    string pos_x = "";
                    string pos_y = "";

                    foreach (XmlNode childNode in line)
                    {
                        if (childNode.Name == "text")
                        {
                            text = childNode.InnerText.Trim();
                        }

                        if (childNode.Name == "fsize")
                        {
                            fontSizes = childNode.InnerText;
                        }

                        if (childNode.Name == "width")
                        {
                            width = childNode.InnerText;
                        }

                        if (childNode.Name == "posx")
                        {
                            pos_x = childNode.InnerText;
                        }

                        if (childNode.Name == "posy")
                        {
                            pos_y = childNode.InnerText;
                        }
                    }
                    
                    // Each field is a whitespace-separated list with one entry per word, e.g. text
                    // "a b", width "40 60", posx "100 150".
                    string[] content = Regex.Split(text, "\\s+");
                    // double.Parse uses the invariant culture, so the input is read with a decimal
                    // point whatever the machine's locale.
                    double[] fontsizeAttr = Array.ConvertAll(Regex.Split(fontSizes, "\\s+"), s => double.Parse(s, CultureInfo.InvariantCulture));
                    // A missing field stays empty and splits into a single empty string, which
                    // double.Parse rejects with a FormatException.
                    double[] wordWidth = Array.ConvertAll(Regex.Split(width, "\\s+"), s => double.Parse(s, CultureInfo.InvariantCulture));
                    double[] xAxis = Array.ConvertAll(Regex.Split(pos_x, "\\s+"), s => double.Parse(s, CultureInfo.InvariantCulture));
                    double[] yAxis = Array.ConvertAll(Regex.Split(pos_y, "\\s+"), s => double.Parse(s, CultureInfo.InvariantCulture));

                    Formulae formula = new Formulae();

                    // Formulae.IsInLine, given the x positions and widths, decides whether the
                    // line is kept as one fragment or split into one fragment per word.
                    if (formula.IsInLine(xAxis, wordWidth))
                    {
                        // For a single fragment, the width is the sum of each word's width plus
                        // 15; widths 40 and 60 give 55 + 75 = 130. Size and position come from the
                        // first entries.
                        double lineWidth = 0;
                        for (int i = 0; i < wordWidth.Length; i++)
                        {
                            lineWidth += wordWidth[i] + 15;
                        }

                        dataRow.Add(new TextData
                        {
                            Text = text,
                            Fsize = fontsizeAttr[0],
                            Width = lineWidth,
                            XAxis = xAxis[0],
                            YAxis = yAxis[0]
                        });
                    }
                    else
                    {
                        // rawDataList holds one entry per word; ReconstructSplitLine builds
                        // sortedDataList from it.
                        List<TextData> rawDataList = new List<TextData>();
                        List<TextData> sortedDataList = new List<TextData>();

                        // if there exits invalid information about character positioning, create a separated textData instance each word.
                        for (int i = 0; i < content.Length; i++)
                        {
                            // Each word keeps its own x and width, but takes its size and y from
                            // the first entry, so every word of the line shares one y. XAxisEnd is
                            // x plus the padded width: x 100 and width 40 give 100 + 55 = 155.
                            string lText = content[i];
                            double lFSize = fontsizeAttr[0];
                            double lWidth = wordWidth[i] + 15;
                            double lxAxis = xAxis[i];
                            double lyAxis = yAxis[0];

                            TextData textData = new TextData
                            {
                                Text = lText,
                                Fsize = lFSize,
                                Width = lWidth,
                                XAxis = lxAxis,
                                XAxisEnd = lxAxis + lWidth,
                                YAxis = lyAxis
                            };
                            rawDataList.Add(textData);
                        }

                        // Only the entries ReconstructSplitLine places in sortedDataList reach
                        // dataRow, and XAxisEnd is not copied on.
                        utils.ReconstructSplitLine(rawDataList, ref sortedDataList);

                        foreach (var (i, value) in sortedDataList.Select((value, i) => (i, value)))
                        {
                            var lText = value.Text;
                            var lFsize = value.Fsize;
                            var lWidth = value.Width;
                            var lxAxis = value.XAxis;
                            var lyAxis = value.YAxis;

                            dataRow.Add(new TextData
                            {
                                Text = lText,
                                Fsize = lFsize,
                                Width = lWidth,
                                XAxis = lxAxis,
                                YAxis = lyAxis
                            });
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills a SectionProperties with a continuous section type, an A4 page size and zero
        /// margins. When rotation is true, the two dimensions are swapped and the page is marked
        /// landscape.
        /// </summary>
        private static void CreateSectionProperties(ref SectionProperties sectionProperties1, bool rotation)
        {
            // 11900 and 16840 indicate A4
            var sectionType1 = new SectionType { Val = SectionMarkValues.Continuous };
            PageSize pageSize1;
            if (!rotation)
            {
                pageSize1 = new PageSize { Width = Constants.A4_WIDTH_DXA, Height = Constants.A4_HEIGHT_DXA, Orient = PageOrientationValues.Portrait };
            }
            else
            {
                pageSize1 = new PageSize { Width = Constants.A4_HEIGHT_DXA, Height = Constants.A4_WIDTH_DXA, Orient = PageOrientationValues.Landscape };
            }

            // Zero margins, header, footer and gutter make the page origin and the text-area
            // origin the same point, so positions computed for the page are not shifted.
            var pageMargin1 = new PageMargin
            {
                Top = 0,
                Right = (UInt32Value)0U,
                Bottom = 0,
                Left = (UInt32Value)0U,
                Header = (UInt32Value)0U,
                Footer = (UInt32Value)0U,
                Gutter = (UInt32Value)0U
            };

            // The elements go in as type, size, margin, following the sectPr schema sequence.
            sectionProperties1.Append(sectionType1);
            sectionProperties1.Append(pageSize1);
            sectionProperties1.Append(pageMargin1);
        }

        /// <summary>
        /// Adds a settings part that holds only a compatibility-mode setting. GenerateWord calls it
        /// only when a password is given, just before Security.ProtectWordDoc.
        /// </summary>
        private void AddSettingsToMainDocumentPart(MainDocumentPart part)
        {
            DocumentSettingsPart documentSettingPart = part.AddNewPart<DocumentSettingsPart>();
            documentSettingPart.Settings = new Settings();

            Compatibility compatibility1 = new Compatibility();

            CompatibilitySetting compatibilitySettingWordProcessing =
                new CompatibilitySetting()
                {
                    Name = CompatSettingNameValues.CompatibilityMode,
                    Uri = "http://schemas.microsoft.com/office/word", // word 2010
                    Val = "14" // word version
                };

            compatibility1.Append(compatibilitySettingWordProcessing);
            // add to document setting 
            documentSettingPart.Settings.Append(compatibility1);
        }

        /// <summary>
        /// Creates outputFile and writes one section per entry of xmlPages, in order. pageWidth and
        /// pageHeight are read with the zero-based page index, so they need at least as many
        /// entries as xmlPages. imgBoxDictionary keys and the page image files use the one-based
        /// page number. The package is created with auto-save, so everything is written when the
        /// using block disposes it.
        /// </summary>
        public void GenerateWord(string outputFile, string[] xmlPages, int[] pageWidth, int[] pageHeight,
            string maskWords, string maskColor, string higlightWords, string higlightColor,
            string password = null, IDictionary<int, List<ImageBox>> imgBoxDictionary = null, string pagePath = null)
        {
            // WordprocessingDocument.Create overwrites any existing file at outputFile.
            using (WordprocessingDocument package = WordprocessingDocument.Create(outputFile,
                WordprocessingDocumentType.Document, true))
            {
                package.AddMainDocumentPart();
                MainDocumentPart mainDoc = package.MainDocumentPart;

                mainDoc.Document = new DocumentFormat.OpenXml.Wordprocessing.Document();
                // The body starts empty; text tables, the image placeholder paragraph and the
                // section paragraphs are appended page by page.
                Body body = mainDoc.Document.Body = new Body();

                foreach (var (j, value) in xmlPages.Select((value, i) => (i, value)))
                {
                    // placement a word within the defined coordinary 
                    List<TextData> dataRow = new List<TextData>();
                    Formulae formulation = new Formulae();
                    Normalizer normalizer = new Normalizer();

                    int page = j + 1;
                    int native_page = j;
                    // is landscape?
                    bool isLandscape = formulation.IsLandscape(pageWidth[native_page], pageHeight[native_page]);
                    //retain the metadata in the xmlString
                    XmlInfo(value.ToString(), ref dataRow);

                    // fetch the width and height ratio from the xmlString
                    double ratio_x = formulation.GetXRatio(pageWidth[native_page], isLandscape);
                    double ratio_y = formulation.GetYRatio(pageHeight[native_page], isLandscape);

                    // place node word(s):>1 to its correct coordinate on table
                    foreach (var (i, value2) in dataRow.Select((value2, i) => (i, value2)))
                    {
                        TextData data = value2;
                        // maskBool is passed as the isRegex argument of PlaceTextAtPosition,
                        // choosing word-by-word styling or one plain run.
                        bool maskBool = true;

                        // store the unHTMLized strings 
                        Normalizer regexizer = new Normalizer();
                        // converted2 is both the original text for display and the input to
                        // masking and highlighting.
                        var converted2 = regexizer.UnHTMLString(data.Text);
                        var regexedText = "";
                        // A length above one switches a feature on. maskWords "ab" with an empty
                        // higlightWords masks only. Both at two or more characters masks first and
                        // then highlights the masked text. Both shorter than two turns styling
                        // off.
                        if (maskWords.Length > 1 && higlightWords.Length < 2)
                        {
                            regexedText = normalizer.MaskingXmlContent(converted2, maskWords);
                        }
                        else if (higlightWords.Length > 1 && maskWords.Length < 2)
                        {
                            regexedText = normalizer.HighlightXmlContent(converted2, higlightWords);
                        }
                        else if (maskWords.Length > 1 && higlightWords.Length > 1)
                        {
                            regexedText = normalizer.MaskingXmlContent(converted2, maskWords);
                            regexedText = normalizer.HighlightXmlContent(regexedText, higlightWords);
                        }
                        else
                        {
                            maskBool = false;
                        }

                        // Formulae turns the XML position, size and width, scaled by the page
                        // ratios, into table position, row height, column width and font size; the
                        // y position also depends on font size and orientation.
                        PlaceTextAtPosition(ref body,
                            formulation.XCoordinate(data.XAxis, ratio_x),
                            formulation.YCoordinate(data.Fsize, data.YAxis, ratio_y,
                                isLandscape),
                            formulation.TblHeight(data.Fsize, ratio_y),
                            formulation.TblWidth(data.Width, ratio_x),
                            formulation.FontSize(data.Fsize, ratio_y, data.Width, ratio_x, converted2),
                            maskBool, regexedText, converted2, maskColor, higlightColor);
                    }

                    //an empty text to run the place-image-function
                    var run2 = new Run();
                    // Every page gets this paragraph even without images, so each page has content
                    // before its section ending.
                    var placeHoldPara = new Paragraph();

                    // if there are images to embed in the document, extract the images from
                    // the document images and place the images to the mapped coordinates.
                    if (imgBoxDictionary != null && imgBoxDictionary.ContainsKey(page))
                    {
                        imgBoxDictionary.TryGetValue(page, out var imgBoxes);
                        // A key mapped to null is skipped, leaving the placeholder paragraph
                        // empty.
                        if (imgBoxes != null)
                        {
                            // Extraction reads the page's JPEG from pagePath and then deletes it,
                            // so a page's images can be extracted only once.
                            ExtractImagesFromFile(pagePath, page, imgBoxes, out List<WordImage> wordImages);
                            foreach (var (i, value3) in wordImages.Select((value3, i) => (i, value3)))
                            {
                                // Offsets go as strings because PositionOffset holds text; width
                                // and height go as EMU numbers. The index i goes into the
                                // picture names.
                                PlaceImageAtCoordinate(mainDoc, value3.Lbitmap, run2,
                                    formulation.ConvertToEMUs(value3.LXcoordinate, ratio_x).ToString(),
                                    formulation.ConvertToEMUs(value3.LYcoordinate, ratio_y).ToString(),
                                    formulation.ConvertToEMUs(value3.LWidth, ratio_x),
                                    formulation.ConvertToEMUs(value3.LHeight, ratio_y),
                                    page, i);
                                // PlaceImageAtCoordinate has already copied the bitmap into the
                                // package as JPEG, so the bitmap can be disposed right after the
                                // call.
                                value3.Lbitmap.Dispose();
                            }
                        }

                    }

                    placeHoldPara.Append(run2);
                    body.Append(placeHoldPara);

                    //Sets the last page's pagination
                    if (j == xmlPages.Length - 1)
                    {
                        // For the last page, sectPr goes straight into the body as its final
                        // child, which in WordprocessingML describes the document's last section.
                        var para5 = new Paragraph();
                        var sectPr = new SectionProperties();
                        // create section properties
                        CreateSectionProperties(ref sectPr, isLandscape);
                        body.Append(para5);
                        body.Append(sectPr);
                    }
                    else
                    {
                        // Other pages end their section inside a paragraph's pPr, and that sectPr
                        // applies to the content before it. This lets each page keep its own
                        // orientation.
                        var para4 = new Paragraph();
                        var paragraphProperties2 = new ParagraphProperties();
                        var sectPr = new SectionProperties();

                        CreateSectionProperties(ref sectPr, isLandscape);

                        paragraphProperties2.Append(sectPr);

                        var run3 = new Run();
                        // Sections are continuous, so this explicit break is what moves the next
                        // page's content onto a new page.
                        var break1 = new DocumentFormat.OpenXml.Wordprocessing.Break {Type = BreakValues.Page};
                        run3.Append(break1);

                        var para6 = new Paragraph();
                        para6.Append(paragraphProperties2);
                        para6.Append(run3);

                        var para3 = new Paragraph();

                        body.Append(para4);
                        body.Append(para6);
                        body.Append(para3);


                    }
                }

                // Add settings to the Word package so that password protection can be added 
                if (!string.IsNullOrEmpty(password))
                {
                    // Runs after every page is written and before the package is disposed and
                    // saved.
                    AddSettingsToMainDocumentPart(mainDoc);
                    Security.ProtectWordDoc(package, password);
                }
            }

        }

        /// <summary>
        /// Cuts each box out of the page image path + "\" + (pageNo - 1) + ".jpg"; page 3 reads
        /// "2.jpg". Returns one WordImage per box with nonzero width and height, in pixels, so the
        /// result can be shorter than imageBoxes. The page file is deleted at the end, and the
        /// caller must dispose each returned bitmap.
        /// </summary>
        private void ExtractImagesFromFile(string path, int pageNo, List<ImageBox> imageBoxes,
            out List<WordImage> wordImages)
        {
            // The capacity is the box count, an upper bound because empty boxes are dropped.
            wordImages = new List<WordImage>(imageBoxes.Count);
            {
                // The path is obtained inside the program at first 
                string filePath = path + @"\" + (pageNo - 1) + ".jpg"; // page number converted to 0-index set
                var fullImg = Image.FromFile(filePath);
                foreach (var imageBox in imageBoxes)
                {
                    // extract by dimension 
                    int lHeight = imageBox.MaxY - imageBox.MinY;
                    int lWidth = imageBox.MaxX - imageBox.MinX;
                    if (lHeight != 0 && lWidth != 0)
                    {
                        Rectangle crop = new Rectangle(imageBox.MinX, imageBox.MinY, lWidth, lHeight);
                        // The target bitmap has the crop's size, so DrawImage copies pixels one to
                        // one with no scaling.
                        var bitmap = new Bitmap(lWidth, lHeight);
                        using (Graphics newImg = Graphics.FromImage(bitmap))
                        {
                            newImg.DrawImage(fullImg,
                                new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                                crop,
                                GraphicsUnit.Pixel);
                        }

                        wordImages.Add(new WordImage
                        {
                            LHeight = lHeight,
                            LWidth = lWidth,
                            LXcoordinate = imageBox.MinX,
                            LYcoordinate = imageBox.MinY,
                            Lbitmap = bitmap
                        });
                    }
                }

                // Image.FromFile keeps the file locked while the image is alive, so the image is
                // disposed before the file is deleted.
                fullImg.Dispose();
                File.Delete(filePath); // delete the page image once its regions are extracted
            }
        }
    }
}
