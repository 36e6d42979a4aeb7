using System.Drawing;
using System.Drawing.Drawing2D;

namespace ZallaLor.Ui.Common.Virtualization.Providers
{
    public partial class ImageStoreProvider
    {
        /// <summary>
        /// A new bitmap of exactly the given size, at the source's resolution; the source is left to
        /// the caller.
        /// </summary>
        private static Bitmap ResizeBitmap(Bitmap bitmap, Size size)
        {
            var resized = new Bitmap(size.Width, size.Height);
            resized.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
            using (var graphics = Graphics.FromImage(resized))
            {
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.DrawImage(bitmap, 0, 0, size.Width, size.Height);
            }

            return resized;
        }
    }
}
