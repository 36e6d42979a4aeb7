/*
 * Feeds Helper's PDF text extraction a fake Docnet page instead of a real PDF. The extracted text
 * must become parseable XML even when it ends in a line break or holds < and &, and a page without
 * characters gives an empty result. The reassembled XML must also pass through the redaction step
 * to one saved page image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Braravik.Engine.Standard.Helpers;
using Docnet.Core.Converters;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using Xunit;

namespace Braravik.Engine.Standard.Tests
{
    public class PdfTextTests
    {
        /// <summary>A PDF page as Docnet reads it: a 100×100 page with the given characters on one row.</summary>
        private sealed class Page : IDocReader, IPageReader
        {
            private readonly string _text;
            public Page(string text) { _text = text; }
            public IEnumerable<Character> GetCharacters() =>
                _text.Select((c, i) => new Character(c, new BoundBox(i * 10, 90, i * 10 + 9, 5), 0, 10)).ToList();
            public int GetPageHeight() => 100;
            public int GetPageWidth() => 100;
            public int PageIndex => 0;
            public IPageReader GetPageReader(int pageIndex) => this;
            public int GetPageCount() => 1;
            /// <summary>
            /// Members the extraction should not need throw, so a test fails at once if the helper
            /// starts rendering the page or asking for its whole text.
            /// </summary>
            public PdfVersion GetPdfVersion() => throw new NotSupportedException();
            public string GetText() => throw new NotSupportedException();
            public byte[] GetImage() => throw new NotSupportedException();
            public byte[] GetImage(IImageBytesConverter converter) => throw new NotSupportedException();
            public byte[] GetImage(IImageBytesConverter converter, RenderFlags flags) => throw new NotSupportedException();
            public byte[] GetImage(RenderFlags flags) => throw new NotSupportedException();
            public void RenderDeviceContext(IntPtr deviceContext, Rectangle bounds) => throw new NotSupportedException();
            public void RenderDeviceContext(IntPtr deviceContext, Rectangle bounds, RenderFlags flags) => throw new NotSupportedException();
            public void WriteImageToBuffer(IImageBytesConverter converter, RenderFlags flags, byte[] result) => throw new NotSupportedException();
            public void WriteImageToBuffer(RenderFlags flags, byte[] result) => throw new NotSupportedException();
            public void Dispose() { }
        }

        [Fact]
        public void PageTextEndingInALineBreakGivesWholeXmlAndABlankPageGivesNothing()
        {
            Helper.ExtractingTextFromPdf(out var xml, true, 1, new Page("ab cd\r\n"), 0);
            // The trailing line break must not leave a broken element: the XML parses, and its
            // first text element holds just ab cd.
            Assert.Equal("ab cd", XElement.Parse(xml).Descendants("text").First().Value);

            // Nothing read from the page, so the caller OCRs it.
            Helper.ExtractingTextFromPdf(out var blank, true, 1, new Page(""), 0);
            Assert.Equal("", blank);
        }

        [Fact]
        public void PageTextWithAnAmpersandAndAnAngleBracketReachesTheRedactionStep()
        {
            Helper.ExtractingTextFromPdf(out var xml, true, 1, new Page("a<b & cd"), 0);
            // The test passes only if the < and & in the extracted text do not stop the XML from
            // reaching the redaction step.
            Helper.ReassambleXmlResult(xml, 0, out var reassembled);

            var pages = new SortedDictionary<int, string>();
            using (var page = new Bitmap(100, 100, PixelFormat.Format24bppRgb))
                Helper.RedactingImage(reassembled, "cd", Color.Black.ToArgb(), page.ConvertBitmapToBraravikImage(), 1, Path.GetTempPath() + Guid.NewGuid().ToString("N"), pages);
            File.Delete(Assert.Single(pages).Value);
        }
    }
}
