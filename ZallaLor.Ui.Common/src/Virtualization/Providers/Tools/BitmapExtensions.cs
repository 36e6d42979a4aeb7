using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace ZallaLor.Ui.Common.Virtualization.Providers.Tools
{
    /// <summary>
    /// System.Drawing work on page bitmaps; each method returns a new bitmap and leaves the source to
    /// its owner.
    /// </summary>
    public static class BitmapExtensions
    {
        /// <summary>
        /// A 24-bit RGB copy at the same resolution, the form the engine writes TIFF pages in.
        /// </summary>
        public static Bitmap ToTiffPageBitmap(this Bitmap bitmap)
        {
            var page = new Bitmap(bitmap.Width, bitmap.Height, PixelFormat.Format24bppRgb);
            page.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            using (var graphics = Graphics.FromImage(page))
            {
                graphics.DrawImage(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
            }

            return page;
        }

        /// <summary>
        /// Disposes the bitmap; false when it could not be disposed.
        /// </summary>
        public static bool TryDispose(this Bitmap bitmap)
        {
            try
            {
                bitmap?.Dispose();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
