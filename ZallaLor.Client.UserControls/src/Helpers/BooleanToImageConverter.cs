/*
 * WPF value converter that picks EnabledImage for a boxed Boolean true and DisabledImage for
 * false, null or any value of another type, so an integer 1 still yields DisabledImage. Being
 * internal and sealed, it can only be used inside this assembly. ConvertBack returns its input
 * unchanged.
 */
using System;
using System.Windows.Media;
using System.Windows.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace ZallaLor.Client.UserControls.Helpers
{
    internal sealed class BooleanToImageConverter : IValueConverter
    {
        private ImageSource _disabledImage;
        private ImageSource _enabledImage;

        public ImageSource EnabledImage
        {
            get
            {
                return _enabledImage;
            }
            set
            {
                _enabledImage = value;
            }
        }

        public ImageSource DisabledImage
        {
            get
            {
                return _disabledImage;
            }
            set
            {
                _disabledImage = value;
            }
        }

        /// <summary>
        /// An unset image property makes the matching case return null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return DisabledImage;
            }

            if (value is Boolean)
            {
                if(!(Boolean)value)
                {
                    return DisabledImage;
                }

                return EnabledImage;
            }
            return DisabledImage;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // No reverse mapping exists; the bound value is handed back as is.
            return value;
        }
    }
}
