namespace ZallaLor.Client.UserControls.Converters
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.IO;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;


    /// <summary>
    /// Converter for converting <see cref="Bitmap"/> implementation to <see cref="ImageSource"/>
    /// compatible element.
    /// </summary>
    public class BitmapToRadBitmapImageConverter : IValueConverter
    {
        /// <summary>
        /// Converts <see cref="Bitmap"/> implementation to <see cref="ImageSource"/>
        /// compatible element.
        /// </summary>
        /// <param name="value">Value that should be converted.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Value converted to type of <param name="targetType"></param></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a Bitmap, including null, produces null.
            var bitmap = value as Bitmap;

            if (bitmap == null || bitmap == null)
            {
                return null;
            }

            try
            {
                // The source is copied and then cloned to 32bpp ARGB, so the image written below
                // always has one pixel format whatever the scanner delivered, and the caller's
                // bitmap is left unchanged.
                using (var copy = new Bitmap(bitmap))
                using (var copy2 = copy.Clone(new Rectangle(0, 0, copy.Width, copy.Height), System.Drawing.Imaging.PixelFormat.Format32bppArgb))
                using (var ms = new MemoryStream())
                {
                    // The image is saved as BMP to the memory stream, and that stream is handed to
                    // the Telerik factory.
                    copy2.Save(ms, ImageFormat.Bmp);
                    // This early Dispose is harmless because the using block disposes the bitmap
                    // again afterwards.
                    copy2.Dispose();
                    ms.Flush();
                    ms.Position = 0;

                    // The stream is read before the using block ends and disposes it.
                    return Telerik.Windows.Controls.RadBitmapImageExtensions.CreateFromStream(ms);
                }
            }
            catch
            {
                // ignored
            }

            // Any failure during copy, save or load ends here with null, so the view shows no
            // image and does not throw.
            return null;
        }

        /// <summary>
        /// Converts <see cref="ImageSource"/> compatible element back to <see cref="Bitmap"/>;
        /// not supported.
        /// </summary>
        /// <param name="value">Value that should be converted.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Value converted to type of <param name="targetType"></param></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
