namespace ZallaLor.Client.UserControls.Converters
{
    using System;
    using System.Drawing;
    using System.Drawing.Imaging;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;


    /// <summary>
    /// Converter for converting <see cref="Bitmap"/> implementation to <see cref="ImageSource"/>
    /// compatible element.
    /// </summary>
    public class BitmapToImageSourceConverter : IValueConverter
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
            // Anything that is not a Bitmap, including null, becomes null and yields no image
            // instead of an error.
            var bitmap = value as Bitmap;

            // The image source is built at the bitmap's own width and height, so the display size
            // follows the pixel size.
            return bitmap?.CreateImageSource(bitmap.Width, bitmap.Height);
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
            // The binding is one way only; using TwoWay raises this exception.
            throw new NotSupportedException();
        }
    }
}
