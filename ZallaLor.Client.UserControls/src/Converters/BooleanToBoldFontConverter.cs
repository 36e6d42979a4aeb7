/*
 * Maps a bool binding value to a font weight, one way only.
 */
namespace ZallaLor.Client.UserControls.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class BooleanToBoldFontConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool currentValue;

            // Anything that is not a bool, null included, gives Normal instead of failing, so an
            // unset binding shows plain text.
            if(value is bool)
                currentValue = (bool)value;
            else
                return FontWeights.Normal;

            return currentValue ? FontWeights.Bold : FontWeights.Normal;
        }
        /// <summary>
        /// ConvertBack always throws, so two-way bindings are not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
