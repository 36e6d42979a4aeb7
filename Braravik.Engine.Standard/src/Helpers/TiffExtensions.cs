/*
 * Converts one page of a LibTiff image into a 32-bit ARGB GDI+ bitmap and reports the page count.
 * ToBitmap selects the page's directory, reads it as packed RGBA integers, repacks them into
 * bitmap byte order with rows flipped, and then copies the buffer into the locked bitmap.
 */
using BitMiracle.LibTiff.Classic;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace Braravik.Engine.Standard.Helpers
{
    public static class TiffExtensions
    {
        /// <summary>
        /// Writes pixels-per-metre into the BMP header fields at offsets 38 and 42, which hold the
        /// horizontal and vertical resolution. For example, 300 dpi becomes 11811.
        /// </summary>
        private static void SetResolution(byte[] bitmapBytes, int resolution)
        {
            // 1 metre == 39.37007874015748 inches
            Array.Copy(BitConverter.GetBytes((int)(resolution * 39.37007874015748)), 0, bitmapBytes, 38, 4);
            Array.Copy(BitConverter.GetBytes((int)(resolution * 39.37007874015748)), 0, bitmapBytes, 42, 4);
        }

        public static Bitmap ToBitmap(this Tiff tif, int page, int resolution = 300)
        {
            if (page < 0 || page >= tif.NumberOfDirectories())
            {
                throw new Exception("Invalid Page number specified to extract");
            }

            // Changes the Tiff object's current directory, so anything sharing this instance now
            // sees this page.
            tif.SetDirectory((short)page);

            var width = tif.GetField(TiffTag.IMAGEWIDTH)[0].ToInt();
            var height = tif.GetField(TiffTag.IMAGELENGTH)[0].ToInt();

            // Both the RGBA raster and the 32-bit bitmap buffer need 4 bytes per pixel.
            if (width <= 0 || height <= 0 || (long)width * height * 4 > int.MaxValue)
            {
                throw new Exception("Invalid image dimensions in page to extract");
            }

            int[] raster = new int[height * width];

            // A failed read returns null rather than throwing, so callers must check the result.
            if (!tif.ReadRGBAImage(width, height, raster))
            {
                return null;
            }

            Bitmap bmp = new Bitmap(width, height, PixelFormat.Format32bppArgb);

            var rect = new Rectangle(0, 0, bmp.Width, bmp.Height);
            var bmpdata = bmp.LockBits(rect, ImageLockMode.ReadWrite, bmp.PixelFormat);

            var bits = new byte[bmpdata.Stride * bmpdata.Height];

            for (int y = 0; y < height; y++)
            {
                var rasterOffset = y * width;
                // LibTiff's RGBA raster starts at the bottom-left. With height 100, raster row 0
                // lands in bitmap row 99.
                var bitsOffset = (height - y - 1) * bmpdata.Stride;

                for (int x = 0; x < width; x++)
                {
                    var rgba = raster[rasterOffset++];
                    // Raster ints hold R in the low byte, then G, B and A, while ARGB memory order
                    // is B, G, R, A.
                    bits[bitsOffset++] = (byte)((rgba >> 16) & 0xff);
                    bits[bitsOffset++] = (byte)((rgba >> 8) & 0xff);
                    bits[bitsOffset++] = (byte)(rgba & 0xff);
                    bits[bitsOffset++] = (byte)((rgba >> 24) & 0xff);
                }
            }

            Marshal.Copy(bits, 0, bmpdata.Scan0, bits.Length);

            bmp.UnlockBits(bmpdata);

            bmp.SetResolution(resolution, resolution);
            return bmp;
        }

        public static int GetPageCount(this Tiff tiff)
        {
            return tiff.NumberOfDirectories();
        }
    }
}
