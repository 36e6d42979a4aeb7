/*
 * Inverts boolean values in both directions of a binding.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Qualeto.Connector.RenmeNex.Helpers
{
    public class NotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is bool v)
                return !v;
            // Non-boolean values, including null, pass through unchanged.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if(value is bool v)
                return !v;
            return value;
        }
    }
}
