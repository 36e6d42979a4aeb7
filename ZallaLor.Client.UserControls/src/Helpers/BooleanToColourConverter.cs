/*
 * WPF value converter that picks one of two brushes set through TrueColor and FalseColor. Only a
 * boxed Boolean true yields TrueColor; false, null and any non-Boolean value all yield FalseColor,
 * so a string "True" still gives FalseColor. ConvertBack does no conversion and returns its input
 * unchanged.
 */
using System;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class BooleanToColourConverter : IValueConverter
    {
        private SolidColorBrush _trueColor;
        public SolidColorBrush TrueColor
        {
            get
            {
                return _trueColor;
            }
            set
            {
                _trueColor = value;
            }
        }

        private SolidColorBrush _falseColor;
        public SolidColorBrush FalseColor
        {
            get
            {
                return _falseColor;
            }
            set
            {
                _falseColor = value;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // If FalseColor was never set, null is returned for these cases.
            if (value == null)
            {
                return FalseColor;
            }

            if (value is Boolean)
            {
                if (!(Boolean)value)
                {
                    return FalseColor;
                }
                return TrueColor;
            }
            return FalseColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Passes the value straight back; no brush is mapped to a Boolean.
            return value;
        }
    }
}
