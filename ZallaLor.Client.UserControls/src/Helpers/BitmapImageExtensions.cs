using System.IO;

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// A WPF bitmap as a GDI+ bitmap (for the engine), through a PNG copy in memory; a bitmap's source stream and PNG bytes.
    /// </summary>
    public static class BitmapImageExtensions
    {
        public static System.Drawing.Bitmap GetSystemBitmap(BitmapSource source)
        {
            using (var stream = new MemoryStream())
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(source));
                encoder.Save(stream);
                using (var decoded = new System.Drawing.Bitmap(stream))
                    return new System.Drawing.Bitmap(decoded);
            }
        }

        /// <summary>
        /// The stream the bitmap was loaded from (null when none), for the caller to release.
        /// </summary>
        public static Stream BitmapToStream(this BitmapImage image)
        {
            return image?.StreamSource;
        }

        /// <summary>
        /// A GDI+ bitmap as PNG bytes.
        /// </summary>
        public static byte[] GetBytes(this System.Drawing.Bitmap bitmap)
        {
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }
}
