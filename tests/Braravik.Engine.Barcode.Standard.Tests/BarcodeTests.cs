/*
 * Checks Barcode.Decode, which returns a (format name, text) pair: a QR code drawn by ZXing's
 * BarcodeWriter at an odd width decodes to its format and text, and a plain white image gives an
 * empty format with the failure message.
 */
using System.Drawing;
using Braravik.Engine.Barcode.Standard;
using Xunit;
using ZXing;
using ZXing.Common;

namespace Braravik.Engine.Barcode.Standard.Tests
{
    public class BarcodeTests
    {
        [Fact]
        public void Decode_ReadsCodeFromImageWhoseRowsArePadded()
        {
            // 201 pixels give 603 bytes a row, padded to 604: the rows shear if the padding is read.
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new EncodingOptions {Width = 201, Height = 201, Margin = 2}
            };
            var image = writer.Write("INV-2024-0042");

            Assert.Equal(("QR_CODE", "INV-2024-0042"), new Barcode().Decode(image));
        }

        [Fact]
        public void Decode_BlankImage_GivesFailureValue()
        {
            // A new Bitmap starts fully transparent, so it is cleared to white to give a plain
            // page with no code on it.
            var image = new Bitmap(200, 100);
            using (var g = Graphics.FromImage(image))
                g.Clear(Color.White);

            Assert.Equal(("", "Unable to decode."), new Barcode().Decode(image));
        }
    }
}
