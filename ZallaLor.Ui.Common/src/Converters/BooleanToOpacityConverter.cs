using System;
using System.Globalization;
using System.Windows.Data;

namespace ZallaLor.Ui.Common.Converters
{
    /// <summary>Converts boolean values to a some defined opacity based on the 
    /// value being true or false.</summary>
    public class BooleanToOpacityConverter : IValueConverter
    {
        /// <summary>
        /// The opacity value to return when the boolean value is true.
        /// </summary>
        public double TrueOpacity { get; set; }

        /// <summary>
        /// The opacity value to return when the boolean value is false
        /// </summary>
        public double FalseOpacity { get; set; }

        /// <summary>
        /// Overridden from <see cref="IValueConverter"/> to return the given
        /// <see cref="double"/> value depending upon the boolean
        /// value being considered.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a bool, including null, falls through to TrueOpacity.
            if (value is bool booleanValue)
            {
                return booleanValue ? TrueOpacity : FalseOpacity;
            }

            // The default is TrueOpacity so an unbound or not-yet-set value still renders as
            // visible.
            return TrueOpacity;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way converter; binding in TwoWay mode throws.
            throw new NotSupportedException();
        }
    }
}
