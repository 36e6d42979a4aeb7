/*
 * Wraps a Color in a new SolidColorBrush on each call, one way only.
 */
namespace ZallaLor.Client.UserControls.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;

    public class ColorToBrushConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null or non-Color value gives a transparent brush, so the bound element paints
            // nothing instead of failing.
            if (value is Color)
            {
                var color = (Color)value;
                return new SolidColorBrush(color);
            }

            return new SolidColorBrush(Colors.Transparent);
        }
        /// <summary>
        /// ConvertBack always throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
