using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ZallaLor.Ui.Common.Converters
{
    public class IntegerToCollapsedConverter : IValueConverter
    {
        /// <summary>
        /// Collapsed value
        /// </summary>
        public int CollapsedValue { get; set; }

        /// <summary>
        /// Overridden from <see cref="IValueConverter"/> to return a
        /// <see cref="Visibility"/> value depending upon the integer value being considered.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null stays Visible; a non-null value that is not a boxed int throws
            // InvalidCastException. With CollapsedValue 0, a count of 0 collapses the element.
            return (value != null && (int)value == CollapsedValue ? Visibility.Collapsed : Visibility.Visible);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Visibility cannot be mapped back to a single integer, so ConvertBack is not
            // supported.
            throw new NotSupportedException();
        }
    }
}
