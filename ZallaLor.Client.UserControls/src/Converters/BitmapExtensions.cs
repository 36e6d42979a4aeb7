using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ZallaLor.Client.UserControls.Converters
{
    public static class BitmapExtensions
    {
        /// <summary>
        /// A frozen WPF image of the bitmap at the given pixel size; the GDI handle is released after the copy.
        /// </summary>
        public static ImageSource CreateImageSource(this Bitmap bitmap, int width, int height)
        {
            var handle = bitmap.GetHbitmap();
            try
            {
                var source = Imaging.CreateBitmapSourceFromHBitmap(handle, IntPtr.Zero, Int32Rect.Empty,
                    BitmapSizeOptions.FromWidthAndHeight(width, height));
                source.Freeze();
                return source;
            }
            finally
            {
                DeleteObject(handle);
            }
        }

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr handle);
    }
}
