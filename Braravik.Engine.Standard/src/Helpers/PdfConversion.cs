/*
 * Converts a Docnet page reader into a 32-bit ARGB bitmap. Render reads the page's raw pixels with
 * transparency flattened to white, disposes the reader, and then AddBytes copies the buffer
 * straight into the bitmap's locked memory.
 */
using Docnet.Core.Converters;
using Docnet.Core.Readers;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Braravik.Engine.Standard.Helpers
{
    internal class PdfConversion
    {
        private static void AddBytes(Bitmap bmp, byte[] rawBytes)
        {
            Rectangle rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            BitmapData bmpData = bmp.LockBits(rect, ImageLockMode.WriteOnly, bmp.PixelFormat);
            System.IntPtr ptr = bmpData.Scan0;
            // The buffer must be exactly width*height*4 bytes with no row padding. For a 100x50
            // page, that is 20,000 bytes.
            Marshal.Copy(rawBytes, 0, ptr, rawBytes.Length);
            bmp.UnlockBits(bmpData);
        }


        internal static Bitmap Render(IPageReader pageReader)
        {
            byte[] rawBytes = pageReader.GetImage(new NaiveTransparencyRemover(255, 255, 255));

            int width = pageReader.GetPageWidth();
            int height = pageReader.GetPageHeight();
            pageReader.Dispose();

            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);
            AddBytes(bmp, rawBytes);
            return bmp;
        }
    }
}
