/*
 * Maps a boolean to WPF visibility for bindings: true gives Visible, false gives Collapsed, and
 * any non-boolean value, including null, gives Visible.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class NotBooleanToCollapsedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                bool v = (bool)value;
                return v ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hands the value back unchanged, with no conversion from Visibility.
            return value;
        }
    }
}
