namespace ZallaLor.Client.UserControls.Converters
{
    using System;
    using System.Windows.Data;
    using System.Windows.Media;
    using ZallaLor.Client.UserControls.Properties;

    /// <summary>
    /// Converts a status string to a color code.
    /// </summary>
    public class LicenseStatusToColorConverter : IValueConverter
    {
        #region IValueConverter implementation


        /// <summary>
        /// Converts value to brush.
        /// </summary>
        /// <param name="value">Value that should be converted.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Value converted to type of <param name="targetType"></param></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The status is compared as a localized string, so this only matches while the text
            // comes from the same resources in the same language.
            var strValue = value as string;

            if (strValue == Resources.LicenseStatusActivated)
            {
                return new SolidColorBrush(Colors.Green);
            }
            else if (strValue == Resources.LicenseStatusIssue)
            {
                return new SolidColorBrush(Colors.Red);
            }
            else if (strValue == Resources.LicenseStatusExpired)
            {
                // Expired and demo mode share the same warning colour.
                return new SolidColorBrush(Colors.OrangeRed);
            }
            else if (strValue == Resources.LicenseSplashDemoMode)
            {
                return new SolidColorBrush(Colors.OrangeRed);
            }
            else
            {
                // Null and any status not listed above are drawn in black.
                return new SolidColorBrush(Colors.Black);
            }
        }

        /// <summary>
        /// Converts a brush back to a status string; not supported.
        /// </summary>
        /// <param name="value">Value that should be converted.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Value converted to type of <param name="targetType"></param></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
