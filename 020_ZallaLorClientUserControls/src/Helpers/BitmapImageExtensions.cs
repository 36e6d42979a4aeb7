using System.IO;

namespace System.Windows.Media.Imaging
{
    /// <summary>
    /// A WPF bitmap as a GDI+ bitmap (for the engine), through a PNG copy in memory.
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
    }
}
