/*
 * Converts an existing PDF into PDF/A form in place, and builds new PDFs that lay out text from
 * word-level XML on generated pages, with optional masking and highlighting of matched words.
 * ConvertToPdfA opens the file, edits the catalog, pages and fonts in memory, and saves. It then
 * patches the saved bytes twice: AppendMetadata appends the XMP packet that SetMetadata left in a
 * per-thread field, and OverwriteProducer rewrites the Producer entry at the info object's saved
 * offset. GenerateArabicSearchablePdf adds one page per image path through AddPageFromImage, which
 * sizes the page with GetOptimumSize, fits and draws each word, and finally paints mask rectangles
 * or highlight images over the recorded words.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using Braravik.Engine.Standard.Models;
using Braravik.Engine.Standard.Properties;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Filters;
using PdfSharp.Pdf.IO;
using Docnet.Core;
using Docnet.Core.Models;
using Braravik.Engine.Wrapper;
using Braravik.Engine.Excel;
using Braravik.Engine.Word;
using Braravik.Engine.Standard.Helpers;

namespace Braravik.Engine.Standard.Helpers
{
    /// <summary>
    /// Holds static helpers for the PDF/A path and instance methods for page generation. The static
    /// fields are shared by every caller, except _xmpPacket, which each thread holds separately.
    /// </summary>
    class PdfHelper
    {
        /// <summary>
        /// Used as the info Creator, as the XMP producer and creator tool, and as the value
        /// OverwriteProducer writes into the saved Producer entry.
        /// </summary>
        private static string Producer => "Braravik";

        /// <summary>
        /// Shared by all threads. Left at its default of 0, it makes SetZoomLevel write a zoom of
        /// 0.0000.
        /// </summary>
        private static short _zoomLevel;

        /// <summary>
        /// Set by SetMetadata and read by AppendMetadata. Because it is per thread, both must run
        /// on the same thread and in that order, or AppendMetadata finds no packet.
        /// </summary>
        [ThreadStatic]
        private static byte[] _xmpPacket;

        /// <summary>
        /// Zoom as a percentage. The setter rejects negatives with ArgumentException, so 0 is the
        /// smallest value it can store.
        /// </summary>
        private static short ZoomLevel
        {
            get => _zoomLevel;
            set
            {
                if (value < 0)
                {
                    throw new ArgumentException("Zoom level cannot be less than 0.", nameof(ZoomLevel));
                }

                _zoomLevel = value;
            }
        }

        /// <summary>
        /// Rewrites inputPdf in place. The in-memory edits come first, then Save, then the two
        /// byte-level patches, which depend on the file Save wrote and the object positions it
        /// recorded. Only the A conformance levels get mark info and a structure tree.
        /// </summary>
        public static void ConvertToPdfA(string inputPdf, PdfAConformanceLevel conformLevel)
        {
            var document = PdfReader.Open(inputPdf);

            document.Options.ColorMode = PdfColorMode.Undefined;
            SetContentsInvisible(document);
            SetOutputIntents(document);
            SetMetadata(document, conformLevel);
            SetZoomLevel(document);

            if (conformLevel == PdfAConformanceLevel.PdfA1A || conformLevel == PdfAConformanceLevel.PdfA2A || conformLevel == PdfAConformanceLevel.PdfA3A)
            {
                SetMarkInfo(document);
                SetStructuretreeRoot(document, conformLevel);
            }

            RemoveCID(document);

            // Save must come before the patches: AppendMetadata reads the trailer this save
            // writes, and the info reference takes its file position from it.
            document.Save(inputPdf);
            // The catalog's /Metadata reference supplies the object and generation numbers that
            // the appended object reuses, so the appended copy supersedes the one Save wrote.
            AppendMetadata(inputPdf, document.Internals.Catalog.Elements.GetReference("/Metadata"));

            var metadataPosition = document.Info.Reference.Position;

            // Runs after the append, which only adds bytes at the end of the file, so the info
            // object's offset from the save still holds.
            OverwriteProducer(inputPdf, metadataPosition);
        }

        /// <summary>
        /// Fills the XMP template from the resources with the info fields and the PDF/A part and
        /// conformance. The serialised packet is stored in _xmpPacket for AppendMetadata and also
        /// attached as the catalog's /Metadata stream.
        /// </summary>
        private static void SetMetadata(PdfDocument document, PdfAConformanceLevel pdfacl)
        {
            // Registers the code page provider so that Encoding.GetEncoding(1252) works later in
            // AppendMetadata, which does not register it itself.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            XNamespace dc = XNamespace.Get("http://purl.org/dc/elements/1.1/");
            XNamespace pdf = XNamespace.Get("http://ns.adobe.com/pdf/1.3/");
            XNamespace pdfaid = XNamespace.Get("http://www.aiim.org/pdfa/ns/id/");
            XNamespace rdf = XNamespace.Get("http://www.w3.org/1999/02/22-rdf-syntax-ns#");
            XNamespace xmp = XNamespace.Get("http://ns.adobe.com/xap/1.0/");

            // Template elements that are missing are skipped by the null-conditional calls below,
            // so an element absent from the template stays absent.
            var xd = XDocument.Parse(Resources.XmpMetadata);
           
            // Part 1 levels set the header version to 1.4; other levels keep the version read from
            // the file.
            if (pdfacl.Equals(PdfAConformanceLevel.PdfA1B) || pdfacl.Equals(PdfAConformanceLevel.PdfA1A))
            {
                document.Version = 14;
            }

            document.Info.Author = document.Info.Author;
            // Creation and modification dates both become the current local time, and the XMP
            // dates below are formatted from these values.
            document.Info.CreationDate = DateTime.Now;
            document.Info.Creator = Producer;
            document.Info.Keywords = document.Info.Keywords;
            document.Info.ModificationDate = DateTime.Now;
            document.Info.Subject = document.Info.Subject;
            document.Info.Title = document.Info.Title;

            // These defaults apply to any level the switch does not list, giving part 1 with
            // conformance B.
            var conformance = "B";
            var part = "1";

            switch (pdfacl)
            {
                case PdfAConformanceLevel.PdfA1A:
                    part = "1";
                    conformance = "A";
                    break;
                case PdfAConformanceLevel.PdfA1B:
                    part = "1";
                    conformance = "B";
                    break;
                case PdfAConformanceLevel.PdfA2A:
                    part = "2";
                    conformance = "A";
                    break;
                case PdfAConformanceLevel.PdfA2B:
                    part = "2";
                    conformance = "B";
                    break;
                case PdfAConformanceLevel.PdfA2U:
                    part = "2";
                    conformance = "U";
                    break;
                case PdfAConformanceLevel.PdfA3A:
                    part = "3";
                    conformance = "A";
                    break;
                case PdfAConformanceLevel.PdfA3B:
                    part = "3";
                    conformance = "B";
                    break;
                case PdfAConformanceLevel.PdfA3U:
                    part = "3";
                    conformance = "U";
                    break;
            }

            // Each lookup takes the first matching element in the template. The Dublin Core fields
            // hold their text in the first rdf:li child.
            var xCreator = xd.Descendants(dc + "creator").FirstOrDefault();
            var xCreatorLiEl = xCreator?.Descendants(rdf + "li").FirstOrDefault();
            xCreatorLiEl?.SetValue(document.Info.Author);

            var xSubject = xd.Descendants(dc + "description").FirstOrDefault();
            var xSubjectLiEl = xSubject?.Descendants(rdf + "li").FirstOrDefault();
            xSubjectLiEl?.SetValue(document.Info.Subject);

            var xTitle = xd.Descendants(dc + "title").FirstOrDefault();
            var xTitleLiEl = xTitle?.Descendants(rdf + "li").FirstOrDefault();
            xTitleLiEl?.SetValue(document.Info.Title);

            var xKeywords = xd.Descendants(pdf + "Keywords").FirstOrDefault();
            xKeywords?.SetValue(document.Info.Keywords);

            var xProducer = xd.Descendants(pdf + "Producer").FirstOrDefault();
            xProducer?.SetValue(document.Info.Creator);

            var xConformance = xd.Descendants(pdfaid + "conformance").FirstOrDefault();
            xConformance?.SetValue(conformance);

            var xPart = xd.Descendants(pdfaid + "part").FirstOrDefault();
            xPart?.SetValue(part);

            var xCreatorTool = xd.Descendants(xmp + "CreatorTool").FirstOrDefault();
            xCreatorTool?.SetValue(document.Info.Creator);

            var xCreateDate = xd.Descendants(xmp + "CreateDate").FirstOrDefault();
            // The zzz specifier adds the local offset, such as +02:00, after the seconds.
            xCreateDate?.SetValue(document.Info.CreationDate.ToString("yyyy-MM-ddTHH:mm:sszzz"));

            var xModifyDate = xd.Descendants(xmp + "ModifyDate").FirstOrDefault();
            xModifyDate?.SetValue(document.Info.ModificationDate.ToString("yyyy-MM-ddTHH:mm:sszzz"));

            // Reuses the existing metadata dictionary when the catalog points to one, and
            // otherwise creates a new indirect object. Either way, the catalog is pointed at it
            // next.
            var dMetadata = document.Internals.Catalog.Elements.GetReference("/Metadata")?.Value as PdfDictionary ?? document.Internals.CreateIndirectObject<PdfDictionary>();

            document.Internals.Catalog.Elements.SetReference("/Metadata", dMetadata);

            dMetadata.Elements.SetName("/Type", "/Metadata");
            dMetadata.Elements.SetName("/Subtype", "/XML");

            // The packet is serialised without indentation and encoded as UTF-8.
            var docBytes = Encoding.UTF8.GetBytes(xd.ToString(SaveOptions.DisableFormatting));
            _xmpPacket = docBytes;

            // Creates the stream on first use; otherwise the existing stream's bytes are replaced.
            if (dMetadata.Stream == null)
            {
                dMetadata.CreateStream(docBytes);
            }
            else
            {
                dMetadata.Stream.Value = docBytes;
            }
        }

        /// <summary>
        /// Sets the open action to show the first page at ZoomLevel percent, as the array [page
        /// /XYZ null null zoom], where the nulls keep the current left and top. For example, a
        /// ZoomLevel of 150 gives 1.5000. The document needs at least one page, because Pages[0] is
        /// read.
        /// </summary>
        private static void SetZoomLevel(PdfDocument document)
        {
            document.Internals.Catalog.Elements.SetObject("/OpenAction",
                new PdfArray(document, document.Pages[0], new PdfName("/XYZ"), PdfNull.Value, PdfNull.Value, new PdfLiteral((ZoomLevel / 100d).ToString("F4", NumberFormatInfo.InvariantInfo))));
        }

        /// <summary>
        /// Strips a six-capital-letter subset prefix from the /BaseFont of every font on each page,
        /// copies the result into the descriptor's /FontName, and removes /CIDSet. Composite fonts
        /// get the same edits on their first descendant font. Pages with no /Font dictionary are
        /// skipped.
        /// </summary>
        private static void RemoveCID(PdfDocument document)
        {
            for (int j = 0; j < document.PageCount; j++)
            {
                var fonts = document.Pages[j].Elements.GetDictionary("/Resources").Elements.GetDictionary("/Font");

                if (fonts == null)
                {
                    continue;
                }

                foreach (var item in fonts)
                {
                    var fo = item.Key;

                    var font = fonts.Elements.GetDictionary(fo);

                    var fdc = font.Elements.GetDictionary("/FontDescriptor");

                    var da = font.Elements.GetArray("/DescendantFonts");

                    // The pattern includes the leading slash, so /ABCDEF+Name becomes Name. A name
                    // without such a prefix keeps its text.
                    var fontname = Regex.Replace(font.Elements.GetName("/BaseFont"), @"\/[A-Z]{6}[+]", "");

                    font.Elements.SetName("/BaseFont", fontname);

                    if (fdc != null)
                    {
                        fdc.Elements.SetName("/FontName", fontname);
                        fdc.Elements.Remove("/CIDSet");
                    }

                    if (da != null)
                    {
                        // Only element 0 of /DescendantFonts is read and edited.
                        var idc = da.Elements.GetDictionary(0);
                        idc.Elements.SetName("/BaseFont", fontname);
                        var fdc2 = idc.Elements.GetDictionary("/FontDescriptor");
                        fdc2.Elements.SetName("/FontName", fontname);
                        fdc2.Elements.Remove("/CIDSet");
                    }
                }
            }
        }

        /// <summary>
        /// Sets /MarkInfo to a new direct dictionary with /Marked true, replacing any existing
        /// entry.
        /// </summary>
        private static void SetMarkInfo(PdfDocument document)
        {
            var markInfo = new PdfDictionary(document);

            markInfo.Elements.Add("/Marked", PdfBoolean.True);

            document.Internals.Catalog.Elements.SetObject("/MarkInfo", markInfo);
        }

        /// <summary>
        /// Adds a new /StructTreeRoot as an indirect object. For any level but 1A (ConvertToPdfA
        /// calls it for 2A and 3A), the root also gets a single /Document structure element as its
        /// kid, whose /P points back to the root, plus a parent tree with an empty /Nums array. For
        /// 1A, the root carries only /Type.
        /// </summary>
        private static void SetStructuretreeRoot(PdfDocument document, PdfAConformanceLevel pdfacl)
        {
            var structureRoot = new PdfDictionary(document);

            document.Internals.AddObject(structureRoot);

            document.Internals.Catalog.Elements.SetReference("/StructTreeRoot", structureRoot);

            if (!pdfacl.Equals(PdfAConformanceLevel.PdfA1A))
            {
                var structureElement = new PdfDictionary(document);

                structureElement.Elements.Add("/P", structureRoot.Reference);
                structureElement.Elements.Add("/S", new PdfName("/Document"));

                document.Internals.AddObject(structureElement);

                var parentTreeValue = new PdfArray(document);

                document.Internals.AddObject(parentTreeValue);

                var kValue = new PdfArray(document);
                kValue.Elements.Add(structureElement);

                var parentTree = new PdfDictionary(document);
                parentTree.Elements.Add("/Nums", parentTreeValue.Reference.Value);

                document.Internals.AddObject(parentTree);

                structureRoot.Elements.Add("/K", kValue);
                structureRoot.Elements.Add("/ParentTree", parentTree.Reference);
                // The /Nums array is still empty at this point, so Count() is 0 and
                // /ParentTreeNextKey is 1.
                structureRoot.Elements.Add("/ParentTreeNextKey", new PdfInteger(parentTreeValue.Count() + 1));
            }

            structureRoot.Elements.Add("/Type", new PdfName("/StructTreeRoot"));
        }

        /// <summary>
        /// PDFsharp 6 writes its own XMP packet on every save, so the packet made by SetMetadata is
        /// appended as an incremental update that replaces the catalog's metadata object.
        /// </summary>
        private static void AppendMetadata(string fileName, PdfReference metadata)
        {
            // Code page 1252 maps each byte to exactly one character, so indexes into text equal
            // byte offsets in the file.
            var encoding = Encoding.GetEncoding(1252);
            var text = encoding.GetString(File.ReadAllBytes(fileName));
            // Keeps everything after the last trailer keyword, so the newest trailer is used when
            // the file already has updates.
            var trailer = text.Substring(text.LastIndexOf("trailer", StringComparison.Ordinal) + 7);
            // The startxref number of that trailer becomes /Prev, which links the new section to
            // the previous cross-reference table.
            var previous = Regex.Match(trailer, @"startxref\s+(\d+)").Groups[1].Value;
            // Takes the trailer text up to the last >> before startxref and trims it, which drops
            // the dictionary's closing >>. The /Prev entry and a new >> are added in the tail
            // below.
            var dictionary = trailer.Substring(0, trailer.LastIndexOf(">>", trailer.IndexOf("startxref", StringComparison.Ordinal), StringComparison.Ordinal)).Trim();

            using (var fs = File.Open(fileName, FileMode.Append))
            {
                // The header starts with a newline, so the obj line begins one byte after the
                // current end of the file.
                var objectOffset = fs.Position + 1;
                // /Length is the packet's byte count, matching the raw bytes written next without
                // any filter.
                var head = encoding.GetBytes($"\n{metadata.ObjectNumber} {metadata.GenerationNumber} obj\n<</Type/Metadata/Subtype/XML/Length {_xmpPacket.Length}>>\nstream\n");
                fs.Write(head, 0, head.Length);
                fs.Write(_xmpPacket, 0, _xmpPacket.Length);
                // The tail begins with a newline, endstream, a newline, endobj and a newline,
                // which is 18 bytes. Adding them gives the offset of the xref keyword that
                // startxref must name.
                var xrefOffset = fs.Position + 18;
                // The new section has one subsection with one 20-byte entry: a 10-digit offset, a
                // 5-digit generation and n. For example, object 12 with generation 0 at offset
                // 3456 gives "12 1" followed by "0000003456 00000 n".
                var tail = encoding.GetBytes($"\nendstream\nendobj\nxref\n{metadata.ObjectNumber} 1\n{objectOffset:D10} {metadata.GenerationNumber:D5} n \n" +
                                             $"trailer\n{dictionary}/Prev {previous}>>\nstartxref\n{xrefOffset}\n%%EOF\n");
                fs.Write(tail, 0, tail.Length);
            }
        }

        /// <summary>
        /// Writes the Producer entry straight into the saved file, because PdfDocument.Save sets
        /// its own producer string. The new bytes overwrite the old ones in place, so the file
        /// length and every cross-reference offset stay the same. Spaces blank the rest of the old
        /// value up to its closing parenthesis, so whatever follows it on that line is kept.
        /// </summary>
        private static void OverwriteProducer(string fileName, long metadataPosition)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            var prevEncoding = Encoding.GetEncoding(1252);

            using (var fs = File.Open(fileName, FileMode.Open))
            {
                var buffer = new byte[4096];

                var originalProducer = prevEncoding.GetBytes("/Producer");

                var replacedProducer = "/Producer(" + Producer + ")";

                // Only the first 4096 bytes from the start of the info object are searched. If
                // /Producer is not found there, nothing is written.
                fs.Seek(metadataPosition, SeekOrigin.Begin);
                fs.Read(buffer, 0, buffer.Length);

                for (var j = 0; j <= buffer.Length - originalProducer.Length; j++)
                {
                    // differs is true when any byte differs, so the branch below runs only on a
                    // full match of "/Producer".
                    var differs = originalProducer.Where((t, k) => buffer[j + k] != t).Any();

                    if (!differs)
                    {
                        fs.Seek(metadataPosition + j, SeekOrigin.Begin);
                        // Pads the new entry with spaces to the length from the /Producer key
                        // through the first ) after it, so the write covers the old value when the
                        // old span is at least as long. Example: an old span of 25 bytes and the
                        // 19-byte /Producer(Braravik) leave six trailing spaces.
                        var replacement = prevEncoding.GetBytes(replacedProducer.PadRight(Array.IndexOf(buffer, (byte) ')', j) + 1 - j));
                        fs.Write(replacement, 0, replacement.Length);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Ensures the catalog has an /OutputIntents array and makes its first entry an sRGB output
        /// intent with an ICC profile from the resources. An existing first intent and its profile
        /// dictionary are reused and overwritten, and any further intents are left alone. /S is
        /// /GTS_PDFA1 whatever part was requested.
        /// </summary>
        private static void SetOutputIntents(PdfDocument document)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            var prevEncoding = Encoding.GetEncoding(1252);
            
            var array = document.Internals.Catalog.Elements.GetReference("/OutputIntents")?.Value as PdfArray ?? document.Internals.CreateIndirectObject<PdfArray>();

            document.Internals.Catalog.Elements.SetReference("/OutputIntents", array);

            var dictionary = array.Elements.Any() ? array.Elements.GetDictionary(0) : new PdfDictionary(document);

            // The Contains check keeps a reused first entry from being added a second time.
            if (!array.Elements.Contains(dictionary))
            {
                array.Elements.Add(dictionary);
            }

            dictionary.Elements.SetName("/Type", "/OutputIntent");
            dictionary.Elements.SetString("/Info", "sRGB IEC61966 - 2.1");
            dictionary.Elements.SetString("/OutputCondition", "sRGB");
            dictionary.Elements.SetString("/OutputConditionIdentifier", "Custom");
            dictionary.Elements.SetString("/RegistryName", "http://www.color.org");
            dictionary.Elements.SetName("/S", "/GTS_PDFA1");

            var destOutputProfile = dictionary.Elements.GetDictionary("/DestOutputProfile") ?? document.Internals.CreateIndirectObject<PdfDictionary>();

            dictionary.Elements.SetReference("/DestOutputProfile", destOutputProfile);
            destOutputProfile.Elements.SetName("/Filter", "/FlateDecode");
            // /N 3 declares three color components, and /Range gives each of them the interval 0
            // to 1.
            destOutputProfile.Elements.SetInteger("/N", 3);
            destOutputProfile.Elements.SetObject("/Range", new PdfArray(document, new PdfLiteral("0.0"), new PdfLiteral("1.0"), new PdfLiteral("0.0"), new PdfLiteral("1.0"), new PdfLiteral("0.0"), new PdfLiteral("1.0")));

            // The profile bytes are compressed here, matching the /Filter /FlateDecode entry set
            // on the dictionary.
            var flateDecodedBytes = Filtering.FlateDecode.Encode(Resources.sRGB2014, PdfFlateEncodeMode.BestCompression);

            var destOutputProfileBytes = prevEncoding.GetBytes(prevEncoding.GetChars(flateDecodedBytes));

            if (destOutputProfile.Stream == null)
            {
                destOutputProfile.CreateStream(destOutputProfileBytes);
            }
            else
            {
                destOutputProfile.Stream.Value = destOutputProfileBytes;
            }
        }

        /// <summary>
        /// For every page that has contents, patches single bytes in the decoded first content
        /// stream wherever fixed byte patterns occur, then stores the bytes back. Contents is cast
        /// to an array whose element 0 must be a reference to a content object.
        /// </summary>
        private static void SetContentsInvisible(PdfDocument document)
        {
            foreach (PdfPage page in document.Pages)
            {
                if (!page.Contents.Any())
                {
                    continue;
                }

                // Only element 0 of the contents array is edited; any further content streams on
                // the page are untouched.
                var content = ((PdfArray)page.Contents).Elements.GetReference(0).Value as PdfContent;
                var bytes = content.Stream.UnfilteredValue;

                // Streams shorter than 5 bytes are left as they are.
                if (bytes.Length < 5)
                {
                    continue;
                }

                // The loop starts at 1 because one branch writes bytes[i - 1]. It stops at Length
                // - 4 so that bytes[i + 3] stays in range.
                for (var i = 1; i <= bytes.Length - 4; i++)
                {
                    // This test reads bytes[i + 4], so it needs its own bound check beyond the
                    // loop's limit.
                    if (i + 4 < bytes.Length && bytes[i] == 114 && bytes[i + 1] == 101 && bytes[i + 2] == 10 && bytes[i + 3] == 102 && bytes[i + 4] == 10)
                    {
                        bytes[i + 3] = 110;
                    }

                    // The three tests run in order at each index and write into the same array, so
                    // a byte changed by one test is seen by later tests at this and following
                    // indexes.
                    if (bytes[i] == 83 && bytes[i + 1] == 10)
                    {
                        bytes[i] = 110;
                    }

                    if (bytes[i] == 32 && bytes[i + 1] == 84 && bytes[i + 2] == 114 && bytes[i + 3] == 10)
                    {
                        bytes[i - 1] = 51;
                    }
                }

                content.Stream.Value = bytes;
            }
        }

        /// <summary>
        /// Builds a new PDF with one page per entry of imagePathList. Entry i uses singleXml2[i],
        /// imageRotationList[i], width[i] and height[i], so those arrays must be at least as long.
        /// Sizes are scaled by 0.75 and swapped for any rotation other than null, "0" or "180"; for
        /// example, 1000 by 800 at rotation "90" gives 600 wide by 750 high. The file is saved to
        /// outputFileNamePath and true is returned, while failures surface as exceptions.
        /// </summary>
        public bool GenerateArabicSearchablePdf(string outputFileNamePath, string[] imagePathList, string[] imageRotationList, int[] width, int[] height,
                              string[] singleXml2, int count, string maskWords, int maskColor, string highlightWords, string highlightPath, char langOptions, string password, int ratio, bool withImage, bool flagLog)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var document = new PdfDocument();

            document.Version = 17;
            foreach (var img in imagePathList.Select((value, i) => new { i, value }))
            {

                var i = img.i;
                var iXmlStr = singleXml2[i];
                var imgRotation = imageRotationList[i];
                double imgHeight = 0;
                double imgWidth = 0;
                if (imgRotation != null && !imgRotation.Equals("0") && !imgRotation.Equals("180"))
                {
                    imgWidth = height[i] * 0.75;
                    imgHeight = width[i] * 0.75;
                }
                else
                {
                    imgWidth = width[i] * 0.75;
                    imgHeight = height[i] * 0.75;
                }
                AddPageFromImage(imgWidth, imgHeight, document, img.value, imgRotation, iXmlStr, maskWords, maskColor, highlightWords, highlightPath, langOptions, withImage);
            }
            document.Save(outputFileNamePath);
            return true;
        }

        /// <summary>
        /// A box in page units for a masked or highlighted word. indi is 'x' for a filled mask
        /// rectangle and 'y' for a highlight image. The per-word position list in AddPageFromImage
        /// sets only xCoor.
        /// </summary>
        public struct maskedImg
        {
            public double width;
            public double height;
            public double xCoor;
            public double yCoor;
            public char indi;
        }
        /// <summary>
        /// Adds one page sized by GetOptimumSize and draws every word from indiXmlStr on it, scaled
        /// from input units by 0.75 and by the page-to-input ratios. Words fully matched by
        /// maskFilter are drawn as x characters and covered by a rectangle in maskColor. Words
        /// fully matched by highlightFilter are covered by the image at highlightPath. The boxes
        /// are drawn after all the text, so they lie on top.
        /// </summary>
        public void AddPageFromImage(double imgWidth, double imhHeight, PdfDocument document, string inImgFilePath, string inRotation, string indiXmlStr, string maskFilter, int maskColor, string highlightFilter, string highlightPath, char langOption, bool withImage)
        {
            var page = document.AddPage();
            var gfx = XGraphics.FromPdfPage(page);
            double f4X = 0;
            double f4Y = 0;

            this.GetOptimumSize(imgWidth, imhHeight, inRotation, ref f4X, ref f4Y);
            page.Width = f4X;
            page.Height = f4Y;

            // Ratios of page size to input size. With a 600 by 750 input at rotation 90, the page
            // is 595 by 743.75, so both ratios are about 0.9917.
            double widthInc = f4X / imgWidth;
            double heightInc = f4Y / imhHeight;

            var myXmlIndiDoc = new XmlDocument();

            // Every '&' is escaped, including any that are already escaped, so "&amp;" becomes
            // "&amp;amp;".
            myXmlIndiDoc.LoadXml(ReplaceSpecialChars(indiXmlStr));

            // Expected layout: the root element, then groups, then lines. Each line has text,
            // fsize, width, posx and posy children, and text, width and posx hold one
            // space-separated value per word.
            var mainChildNodes = myXmlIndiDoc.DocumentElement?.ChildNodes;

            var listOfMaskedImg = new List<maskedImg>();

            // A null DocumentElement ends the whole process with exit code 1 instead of throwing.
            if (mainChildNodes == null)
            {
                Environment.Exit(1);
            }
            foreach (var rootNode in mainChildNodes)
            {
                foreach (XmlNode child in (XmlNode)rootNode)
                {
                    var inWord = "";
                    var inFsize = "";
                    var inWidth = "";
                    var inPosX = "";
                    var inPosY = "";

                    foreach (XmlNode grandChild in child)
                    {
                        if (grandChild.Name == "text") { inWord = grandChild.InnerText.Trim(); }
                        if (grandChild.Name == "fsize") { inFsize = grandChild.InnerText; }
                        if (grandChild.Name == "width") { inWidth = grandChild.InnerText; }
                        if (grandChild.Name == "posx") { inPosX = grandChild.InnerText; }
                        if (grandChild.Name == "posy") { inPosY = grandChild.InnerText; }
                    }

                    var wordNumCount = Regex.Split(inWord, @"\s+");
                    // Each token is parsed with the invariant culture. An empty or non-numeric
                    // token, such as one from a missing element, throws FormatException.
                    double[] HeightToDraw = Array.ConvertAll(Regex.Split(inFsize, @"\s+"), n => double.Parse(n, CultureInfo.InvariantCulture));
                    double[] WidthToDraw = Array.ConvertAll(Regex.Split(inWidth, @"\s+"), n => double.Parse(n, CultureInfo.InvariantCulture));
                    double[] PosXToDraw = Array.ConvertAll(Regex.Split(inPosX, @"\s+"), n => double.Parse(n, CultureInfo.InvariantCulture));
                    double[] PosYToDraw = Array.ConvertAll(Regex.Split(inPosY, @"\s+"), n => double.Parse(n, CultureInfo.InvariantCulture));

                    // Both patterns are built case-insensitively for every line, and an invalid
                    // pattern throws ArgumentException here.
                    var r1 = new Regex(maskFilter, RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    var r2 = new Regex(highlightFilter, RegexOptions.Compiled | RegexOptions.IgnoreCase);
                    var newRealTargetString = "";

                    // Filters of one character or none count as absent. With no active filter,
                    // newRealTargetString stays empty and no word is recorded as a box.
                    if (maskFilter.Count() > 1 && highlightFilter.Count() < 2) //if masking only
                    {
                        newRealTargetString = this.RegexingProcess(inWord, r1, 'x');
                    }
                    else if (highlightFilter.Count() > 1 && maskFilter.Count() < 2) //if highlight only
                    {
                        newRealTargetString = this.RegexingProcess(inWord, r2, 'y');
                    }
                    else if (maskFilter.Count() > 1 && highlightFilter.Count() > 1) //if masking and highlight
                    {
                        newRealTargetString = this.RegexingProcess(inWord, r1, 'x');
                        newRealTargetString = this.RegexingProcess(newRealTargetString, r2, 'y');
                    }

                    var wordTextToDraw = inWord.Split(' ');
                    var wordTextToDrawOri = inWord.Split(' ');
                    var maskStrArr = newRealTargetString.Split(' ');
                    var wordWidthToDraw = inWidth.Split(' ');
                    var wordPositionXToDraw = inPosX.Split(' ');
                    var listOfWordPositions = new List<maskedImg>();
                    // The x start of each word in page units, used to find where the next word
                    // begins.
                    foreach (var PosXInt in wordPositionXToDraw)
                    {
                        var temp = new maskedImg()
                        {
                            xCoor = Convert.ToDouble(PosXInt, CultureInfo.InvariantCulture) * 0.75 * widthInc,
                        };
                        listOfWordPositions.Add(temp);
                    }

                    // One-based count of drawn words. It selects the next word's position entry
                    // and marks the last word, which gets no trailing space.
                    var wordCounter = 1;

                    var arrayCount = wordTextToDrawOri.Length;

                    foreach (var singleWord in wordTextToDraw.Select((value, i) => new { i, value }))
                    {
                        var i = singleWord.i;
                        var myWord = wordTextToDraw[i].ToString();
                        var WordWidth = wordWidthToDraw[i].ToString();
                        var WordPosX = wordPositionXToDraw[i].ToString();
                        string maskedWord;

                        if (maskStrArr.Length == 0)
                        {
                            maskedWord = string.Empty;
                        }
                        else
                        {
                            // Words beyond the masked string's word count get an empty mask, so
                            // they are never recorded.
                            maskedWord = i < maskStrArr.Length ? maskStrArr[i] : string.Empty;
                        }


                        if (!WordWidth.Equals(" "))
                        {
                            //caliblate stuff
                            var textFsize = Math.Round((Convert.ToDouble(inFsize, CultureInfo.InvariantCulture) * 0.75 * heightInc), 2);
                            var inWordWidth = Convert.ToDouble(WordWidth, CultureInfo.InvariantCulture) * 0.75 * Math.Round(widthInc, 2);
                            // The x position is shifted left by 2.7 input units before scaling.
                            var inPosXCal = (((Convert.ToDouble(WordPosX, CultureInfo.InvariantCulture)) - 2.7) * 0.75) * widthInc;
                            // Subtracts the text height and the scaled y from the page height.
                            // Example: a page height of 743.75, size 9.92, and y 100 with ratio
                            // 0.9917 give 743.75 - 9.92 - 74.38 = 659.45.
                            var inPosYCal = f4Y - textFsize - (Convert.ToDouble(inPosY, CultureInfo.InvariantCulture) * 0.75 * heightInc);

                            //calculate the word width
                            listOfWordPositions.First();
                            // wordCounter indexes the next word's entry. On the last word it falls
                            // back to the word's own entry, whose gap is 2.025 times widthInc,
                            // below 10, so the width stays as it is.
                            var newCount = wordCounter == listOfWordPositions.Count() ? wordCounter - 1 : wordCounter;
                            var newPosXCal = listOfWordPositions[newCount].xCoor - inPosXCal;

                            // Example: a word at 100 and the next word at 150 give a gap of 50, so
                            // a width of 60 is cut to 46. A gap of 10 or less never clamps.
                            inWordWidth = inWordWidth > newPosXCal && newPosXCal > 10 ? newPosXCal - 4 : inWordWidth;

                            var boxWidth = (float)inWordWidth;
                            var boxHeight = (float)textFsize;

                            var strWord = myWord;
                            var baseFont = new Font("Calibri", 10f);
                            //calculate the size
                            using (var bitmap = new Bitmap(1, 1))
                            {
                                using (var graphics = Graphics.FromImage(bitmap))
                                {
                                    var sizewidth = graphics.MeasureString(strWord, baseFont);
                                    // Fits the word into the box by scaling a 10-point
                                    // measurement. Example: a box of 46 by 12 and a measured size
                                    // of 30 by 15 give min(1.53, 0.8) * 10 = 8 points, and the
                                    // drawn font is 13 because 5 is added next.
                                    textFsize = Math.Min(boxWidth / sizewidth.Width, boxHeight / sizewidth.Height) * baseFont.Size; //get font with the biggest size possible but not overlapping
                                }
                            }

                            var fontToDraw = new XFont("Calibri", textFsize + 5, XFontStyleEx.Regular);
                            // A word is recorded only if the filter turned it into a run of one
                            // character, meaning a match covered the whole word. An empty
                            // maskedWord has no distinct characters and is skipped. Example:
                            // secret becomes xxxxxx and is recorded, while secrets becomes xxxxxxs
                            // and is not.
                            if (!maskedWord.Equals(myWord) && maskedWord.Distinct().Count().Equals(1))
                            {
                                var temp = new maskedImg
                                {
                                    height = textFsize,
                                    width = gfx.MeasureString(myWord, fontToDraw).Width,
                                    xCoor = inPosXCal + 4,
                                    yCoor = inPosYCal,
                                    indi = maskedWord[0]
                                };
                                // Masked words are drawn as x characters of the same length, so
                                // the matched text does not appear on the page. Highlighted words
                                // keep their text.
                                myWord = maskedWord[0] == 'x' ? new string('x', myWord.Length) : myWord;
                                listOfMaskedImg.Add(temp);
                            }

                            //glyphConversion
                            var cleanCharString = (wordCounter == arrayCount ? myWord : myWord + ' ').ToCharArray();
                            var cleanString = new string(cleanCharString);

                            cleanString = ArabicGlyphConverter.ConvertToArabicGlyphs(cleanString.Normalize());

                            cleanCharString = cleanString.ToCharArray();
                            // The characters are reversed unless the whole string is made of the
                            // listed ASCII letters, digits and symbols. Any other character, such
                            // as a space or an Arabic letter, causes the reversal.
                            if (!IsNonArabic(cleanString))
                            {
                                Array.Reverse(cleanCharString);
                            }

                            cleanString = new string(cleanCharString);
                            // Draw the text
                            gfx.DrawString(cleanString, fontToDraw, XBrushes.Black, new XRect(inPosXCal, inPosYCal, (double)page.Width, (double)page.Height), XStringFormat.TopLeft);
                            wordCounter++;
                        }
                    }
                }

            }
            // maskColor is read as 0xRRGGBB, and bits above the low 24 are ignored. For example,
            // 0xFF8000 gives 255, 128 and 0.
            var x = (byte)((maskColor >> 16) & 255);
            var y = (byte)((maskColor >> 8) & 255);
            var z = (byte)(maskColor & 255);

            var maskPDF = new XSolidBrush(XColor.FromArgb(x, y, z));
            if (maskFilter.Count() > 1 || highlightFilter.Count() > 1)
            {//masking and highlighting
                foreach (var maskedItem in listOfMaskedImg)
                {
                    if (maskedItem.indi == 'x')
                    {
                        // Position and size are rounded to whole units before drawing.
                        gfx.DrawRectangle(maskPDF, Convert.ToInt32(maskedItem.xCoor), Convert.ToInt32(maskedItem.yCoor), Convert.ToInt32(maskedItem.width), Convert.ToInt32(maskedItem.height));
                    }
                    else if (maskedItem.indi == 'y')
                    {
                        // The highlight image is loaded from highlightPath again for each box and
                        // stretched to fit it.
                        DrawImage(gfx, highlightPath, Convert.ToInt32(maskedItem.xCoor), Convert.ToInt32(maskedItem.yCoor), Convert.ToInt32(maskedItem.width), Convert.ToInt32(maskedItem.height));
                    }
                }
            }

            gfx.Dispose();
        }

        /// <summary>
        /// Opens the image file on each call, draws it stretched to the given box, and disposes it
        /// afterwards.
        /// </summary>
        private void DrawImage(XGraphics gfx, String jpegSamplePath, int x, int y, int width, int height)
        {
            var img = XImage.FromFile(jpegSamplePath);
            gfx.DrawImage(img, x, y, width, height);
            img.Dispose();
        }

        /// <summary>
        /// True only when every character is in the listed set. The empty string also matches,
        /// because the pattern uses *.
        /// </summary>
        private static bool IsNonArabic(string input)
        {
            var pattern = @"^[a-zA-Z0-9|!#$%&/()=?»«@£§€{}.\-;'<>_,]*$";
            return Regex.IsMatch(input, pattern);
        }

        /// <summary>
        /// Uses a page width of 842 when the input is wider than tall and its rotation is 0 or
        /// above 40, and 595 otherwise, including rotations from 1 to 40 and negative ones. The
        /// height is then scaled to keep the aspect ratio. A null rotation counts as 0, and a
        /// non-numeric one throws FormatException. Example: 600 by 450 at rotation 0 gives 842 by
        /// 631.5, and 600 by 750 at rotation 90 gives 595 by 743.75.
        /// </summary>
        private void GetOptimumSize(double width, double height, String inRotation, ref double f4X, ref double f4Y)
        {
            if (int.Parse(inRotation ?? "0") > 40 && width > height || int.Parse(inRotation ?? "0") == 0 && width > height) //normal image
            {
                double pixelPerMmF4 = width / 842;
                f4X = 842;
                f4Y = height / pixelPerMmF4;
            }
            else
            {
                double pixelPerMmF4 = width / 595;
                f4X = 595;
                f4Y = height / pixelPerMmF4;

            }

        }

        /// <summary>
        /// Only ampersands are changed; angle brackets and quotes in the text reach the XML parser
        /// as they are.
        /// </summary>
        public string ReplaceSpecialChars(string xmlString)
        {
            var temp = xmlString.Replace("&", "&amp;");
            return temp;
        }
        /// <summary>
        /// Replaces each match with the same number of replacement characters, so the string keeps
        /// its length and its word positions. Example: "Top secret" with the pattern secret and 'x'
        /// gives "Top xxxxxx".
        /// </summary>
        private string RegexingProcess(string target, Regex pattern, char replacement)
        {
            return pattern.Replace(target, m => new string(replacement, m.Length));
        }
    }

    /// <summary>
    /// Event data holding a document path, an action text and a number, which defaults to 0.
    /// </summary>
    public class ProgressEvent : EventArgs
    {
        public string DocumentPath { set; get; }
        public string Action { get; set; }
        public int Number { get; set; }

        public ProgressEvent(string docPath, string action, int num = 0)
        {
            DocumentPath = docPath;
            Action = action;
            Number = num;
        }
    }
}
