/*
 * Binds an enum property to a group of radio buttons, each naming its enum member in the converter
 * parameter.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Qualeto.Connector.RenmeNex.Helpers.Converters
{
    public class RadioButtonEnumBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Returns true when the bound value equals the member named by parameter, e.g. value Auto
        /// with parameter "Auto". A missing parameter, a null value or an undefined value gives
        /// UnsetValue, and an unknown name makes Enum.Parse throw.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if(!(parameter is string p))
                return DependencyProperty.UnsetValue;

            if(value == null)
                return DependencyProperty.UnsetValue;

            if(!Enum.IsDefined(value.GetType(), value))
                return DependencyProperty.UnsetValue;

            object parameterValue = Enum.Parse(value.GetType(), p);

            return parameterValue.Equals(value);
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            if(!(parameter is string p))
                return DependencyProperty.UnsetValue;

            // Only a checked button writes back; unchecking returns DoNothing, so the source keeps
            // the value set by the newly checked button.
            if(!true.Equals(value))
                return Binding.DoNothing;

            return Enum.Parse(targetType, p);
        }

        #endregion
    }
}
