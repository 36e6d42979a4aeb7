using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Braravik.Engine.Standard.Helpers;

namespace ZallaLor.Ui.Common
{
    /// <summary>
    /// Page images at their display size: thumbnails cut from page bitmaps, and frozen WPF copies of
    /// bitmaps and raw engine images.
    /// </summary>
    public static class ImageExtensions
    {
        /// <summary>
        /// Scales the bitmap to fit inside width x height, keeping its proportions.
        /// </summary>
        public static Bitmap Resize(this Bitmap bitmap, int width, int height)
        {
            var scale = Math.Min((double) width / bitmap.Width, (double) height / bitmap.Height);
            var size = new Size(Math.Max(1, (int) (bitmap.Width * scale)), Math.Max(1, (int) (bitmap.Height * scale)));

            var resized = new Bitmap(size.Width, size.Height, PixelFormat.Format24bppRgb);
            resized.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            using (var graphics = Graphics.FromImage(resized))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(bitmap, new Rectangle(Point.Empty, size));
            }

            return resized;
        }

        /// <summary>
        /// A copy of the bitmap's pixels tagged with the given resolution.
        /// </summary>
        public static ImageSource ToImageSource(this Bitmap bitmap, double dpiX, double dpiY)
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
            try
            {
                var source = BitmapSource.Create(data.Width, data.Height, dpiX, dpiY, PixelFormats.Bgra32, null,
                    data.Scan0, data.Stride * data.Height, data.Stride);
                source.Freeze();
                return source;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }

        /// <summary>
        /// A raw engine image buffer (padded bottom-up rows, as BraravikImage holds them) as a 96 dpi
        /// image.
        /// </summary>
        public static ImageSource ToImageSource(this IntPtr imageArray, int width, int height, int bitCount)
        {
            using (var bitmap = Helper.GetBitmapFromPtr(imageArray, width, height, bitCount))
            {
                return bitmap.ToImageSource(96, 96);
            }
        }
    }
}
