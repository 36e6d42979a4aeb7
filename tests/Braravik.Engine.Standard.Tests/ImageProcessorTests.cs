/*
 * Checks ImageProcessor on a small two-tone image: binarisation splits dark from light, adding
 * InvertText swaps the two, and Orientation alone leaves an upright page unchanged. Each step
 * hands the previous result to a new processor with disposeOriginal off, so that result stays
 * readable. The Ocr class then reads a QR code and reports on a blank image.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Braravik.Engine.Standard.Models;
using Xunit;
using ZXing;
using ZXing.Common;

namespace Braravik.Engine.Standard.Tests
{
    public class ImageProcessorTests : Engine
    {
        [Fact]
        public void ProcessingBinarisesAndInvertsTheImage()
        {
            // The left half (x 0 to 19) is grey 60 and the right half is grey 200, so (5, 5) and
            // (30, 5) land on opposite halves.
            var grey = new Bitmap(40, 30, PixelFormat.Format24bppRgb);
            using (var g = Graphics.FromImage(grey))
            {
                g.Clear(Color.FromArgb(200, 200, 200));
                g.FillRectangle(new SolidBrush(Color.FromArgb(60, 60, 60)), 0, 0, 20, 30);
            }

            Bitmap processed = null;
            using (var processor = new ImageProcessor(grey, false))
                Assert.True(processor.Process(ref processed, ImageProcessingFeatures.Binarization));
            Assert.Equal(Color.Black.ToArgb(), processed.GetPixel(5, 5).ToArgb());
            Assert.Equal(Color.White.ToArgb(), processed.GetPixel(30, 5).ToArgb());

            // The out parameter replaces processed with the inverted image, in which black and
            // white swap sides.
            using (var processor = new ImageProcessor(processed, disposeOriginal: false))
                Assert.True(processor.TransformImage(out processed, (int) (ImageProcessingFeatures.Binarization | ImageProcessingFeatures.InvertText)));
            Assert.Equal(Color.White.ToArgb(), processed.GetPixel(5, 5).ToArgb());
            Assert.Equal(Color.Black.ToArgb(), processed.GetPixel(30, 5).ToArgb());

            // Orientation alone goes through auto-orientation, which keeps an upright page as it is.
            Bitmap upright;
            using (var processor = new ImageProcessor(processed, disposeOriginal: false))
                Assert.True(processor.TransformImage(out upright, (int) ImageProcessingFeatures.Orientation));
            Assert.Equal(processed.Size, upright.Size);
            Assert.Equal(Color.White.ToArgb(), upright.GetPixel(5, 5).ToArgb());
        }

        [Fact]
        public void ReadsABarcodeAndReportsABlankImage()
        {
            var writer = new BarcodeWriter { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 201, Height = 201 } };
            using (var ocr = new Ocr())
            {
                Assert.True(ocr.GetBarcodeValue(writer.Write("INV-2041"), out var value));
                Assert.Equal("INV-2041", value);
                // A bitmap never drawn on holds no code, yet the call still returns true, with
                // Unable to decode. as the value.
                Assert.True(ocr.GetBarcodeValue(new Bitmap(101, 101, PixelFormat.Format24bppRgb), out value));
                Assert.Equal("Unable to decode.", value);
            }
        }
    }
}
