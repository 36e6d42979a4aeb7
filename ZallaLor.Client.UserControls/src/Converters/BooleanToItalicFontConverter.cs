/*
 * Maps a bool binding value to a font style, one way only.
 */
namespace ZallaLor.Client.UserControls.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    public class BooleanToItalicFontConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool currentValue;

            // Anything that is not a bool, null included, gives Normal instead of failing, so an
            // unset binding shows upright text.
            if(value is bool)
                currentValue = (bool)value;
            else
                return FontStyles.Normal;

            return currentValue ? FontStyles.Italic : FontStyles.Normal;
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
