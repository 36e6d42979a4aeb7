/*
 * Generates .docx files with WordGenerator from page XML, page sizes, image boxes and page JPEGs
 * in a temporary folder, then reopens them with the OpenXml SDK. The first test checks validity
 * against Word 2010, page orientations, the embedded image and read-only protection. The second
 * checks that images on two pages get distinct drawing and anchor ids.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Braravik.Engine.Word;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Validation;
using DocumentFormat.OpenXml.Wordprocessing;
using Xunit;

namespace Braravik.Engine.Word.Tests
{
    public class WordGeneratorTests
    {
        // Text lines are measured on the screen (Graphics.FromHwnd), which needs a display under
        // Mono, so the page carries only an image.
        private const string Page = "<text><page1></page1></text>";

        [Fact]
        public void GenerateWord_WritesPagesImagesAndPasswordProtection()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var outFile = Path.Combine(dir, "out.docx");
            // The generator reads "<pagePath>\<page-1>.jpg", as the engine writes it.
            var pageImage = dir + @"\0.jpg";
            // An A4 page at 150 dpi: 8.27 × 150 ≈ 1240 and 11.69 × 150 ≈ 1754.
            using (var bmp = new Bitmap(1240, 1754))
                bmp.Save(pageImage, ImageFormat.Jpeg);
            // Boxes are keyed by page number from 1, while the image files are numbered from 0, so
            // page 1 reads 0.jpg.
            var boxes = new Dictionary<int, List<ImageBox>>
            {
                {1, new List<ImageBox> {new ImageBox {MinX = 100, MaxX = 300, MinY = 400, MaxY = 500}}}
            };

            // The two size arrays swap 1240 and 1754 between the pages, which the test expects to
            // see as portrait and then landscape.
            new WordGenerator().GenerateWord(outFile, new[] {Page, Page}, new[] {1240, 1754}, new[] {1754, 1240},
                "", "000000", "", "yellow", "secret", boxes, dir);

            using (var doc = WordprocessingDocument.Open(outFile, false))
            {
                // The anchor carries Word 2010 attributes.
                Assert.Empty(new OpenXmlValidator(FileFormatVersions.Office2010).Validate(doc));
                var main = doc.MainDocumentPart;
                // One section per page, each in its page's orientation.
                Assert.Equal(new[] {PageOrientationValues.Portrait, PageOrientationValues.Landscape},
                    main.Document.Body.Descendants<PageSize>().Select(p => p.Orient.Value).ToArray());
                // Only page 1 has a box, so exactly one image part is expected.
                Assert.Single(main.ImageParts);
                var protection = main.DocumentSettingsPart.Settings.GetFirstChild<DocumentProtection>();
                Assert.Equal(DocumentProtectionValues.ReadOnly, protection.Edit.Value);
                Assert.True(protection.Enforcement.Value);
                Assert.NotEmpty(protection.Hash.Value);
            }

            // The generator removes the page JPEG it read once the document is written.
            Assert.False(File.Exists(pageImage));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void GenerateWord_ImagesOnTwoPagesGetTheirOwnDrawingIds()
        {
            var dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            var outFile = Path.Combine(dir, "out.docx");
            // Both pages share one box list, so the same position appears twice and only the ids
            // can tell the two drawings apart.
            var box = new List<ImageBox> {new ImageBox {MinX = 100, MaxX = 300, MinY = 400, MaxY = 500}};
            var boxes = new Dictionary<int, List<ImageBox>>();
            for (var page = 1; page <= 2; page++)
            {
                using (var bmp = new Bitmap(1240, 1754))
                    bmp.Save(dir + @"\" + (page - 1) + ".jpg", ImageFormat.Jpeg);
                boxes.Add(page, box);
            }

            new WordGenerator().GenerateWord(outFile, new[] {Page, Page}, new[] {1240, 1240}, new[] {1754, 1754},
                "", "000000", "", "yellow", "", boxes, dir);

            using (var doc = WordprocessingDocument.Open(outFile, false))
            {
                var body = doc.MainDocumentPart.Document.Body;
                var ids = body.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.DocProperties>().Select(d => d.Id.Value).ToArray();
                var anchorIds = body.Descendants<DocumentFormat.OpenXml.Drawing.Wordprocessing.Anchor>().Select(a => a.AnchorId.Value).ToArray();
                // Two drawings must carry two distinct DocProperties ids and two distinct anchor
                // ids.
                Assert.Equal(2, ids.Distinct().Count());
                Assert.Equal(2, anchorIds.Distinct().Count());
            }

            Directory.Delete(dir, true);
        }
    }
}
