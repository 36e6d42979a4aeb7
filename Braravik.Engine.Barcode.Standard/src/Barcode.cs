/*
 * Reads a barcode from a GDI+ bitmap with ZXing and returns it as a (format, text) pair. The
 * bitmap's pixels are copied into a tightly packed 24-bit BGR buffer, wrapped in a luminance
 * source and handed to a generic reader.
 */
namespace Braravik.Engine.Barcode.Standard
{
    using System;
    using ZXing;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Drawing.Imaging;

    public class Barcode
    {
        public (string, string) Decode(Bitmap bitmapImage)
        {
            ZXing.Result result = null;

            try
            {
                BarcodeReaderGeneric barcodeRead = new BarcodeReaderGeneric();

                // lock the bitmap and copy its pixels
                Rectangle BoundsRect = new Rectangle(0, 0, bitmapImage.Width, bitmapImage.Height);
                // Requesting Format24bppRgb has GDI+ convert other pixel formats, so every pixel
                // here takes 3 bytes.
                BitmapData bmpData = bitmapImage.LockBits(BoundsRect, ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                // Stride can exceed Width*3 because of row padding, so each row is copied
                // without its padding; GDI+ keeps the bytes in BGR order.
                int bytes = bmpData.Width * 3;
                // For example, width 10 and height 2 with stride 32 give 30-byte rows and a
                // 60-byte buffer.
                byte[] r = new byte[bytes * bmpData.Height];
                for (int y = 0; y < bmpData.Height; y++)
                    Marshal.Copy(bmpData.Scan0 + y * bmpData.Stride, r, y * bytes, bytes);
                bitmapImage.UnlockBits(bmpData);

                ZXing.RGBLuminanceSource source = new ZXing.RGBLuminanceSource(r, bitmapImage.Width, bitmapImage.Height, ZXing.RGBLuminanceSource.BitmapFormat.BGR24);
                result = barcodeRead.Decode(source);
                // The caller's bitmap is disposed here, so it cannot be used after a normal
                // return.
                bitmapImage.Dispose();
            }
            catch (Exception)
            {
                throw;
            }


            (string, string) returnResult = ("", "Unable to decode.");
            if (result!=null)
            {
                returnResult = (result.BarcodeFormat.ToString(), result.Text);
            }

            return returnResult;
        }
    }
}
