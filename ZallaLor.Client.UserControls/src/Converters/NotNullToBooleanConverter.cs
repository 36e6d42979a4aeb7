namespace ZallaLor.Client.UserControls.Converters
{
    using System;
    using System.Windows.Data;

    /// <summary>
    /// Returns <c>true</c> if the given value is not null.
    /// </summary>
    public class NotNullToBooleanConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        /// <summary>
        /// Converter from <see cref="object"/> to <see cref="bool"/>.
        /// Returns <c>true</c> if <paramref name="value"/> is different from <c>null</c>.
        /// </summary>
        /// <param name="value">The value that will be converted.</param>
        /// <param name="targetType">The type that will be converted.</param>
        /// <param name="parameter">This parameter is not used.</param>
        /// <param name="culture">The <see cref="System.Globalization.CultureInfo"/> in use.</param>
        /// <returns>A <see cref="bool"/> value indicating whether <paramref name="value"/> is NULL or not.</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any non-null value gives true, including false, zero and empty strings.
            return value != null;
        }

        /// <summary>
        /// Gets called when converting <see cref="bool"/> back to <see cref="object"/>.
        /// This behavior is not supported and will trigger a <see cref="NotSupportedException"/>.
        /// </summary>
        /// <param name="value"><see cref="bool"/> value being converted.</param>
        /// <param name="targetType">The type that the <paramref name="value"/> will be converted back to.</param>
        /// <param name="parameter">A binding parameter (not used).</param>
        /// <param name="culture">A <see cref="System.Globalization.CultureInfo"/> object describing the culture to use.</param>
        /// <returns>The default <see cref="object"/>.</returns>
        /// <exception cref="NotSupportedException">The exception will be thrown every time this method is called.</exception>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException("Back conversion to object is not possible.");
        }

        #endregion
    }
}
