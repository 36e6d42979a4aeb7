namespace ZallaLor.Client.UserControls.Converters
{
    using System;
    using System.Windows.Data;
    using Braravik.Engine.Standard.Models;
    using ZallaLor.Client.UserControls.Helpers;
    using ZallaLor.Client.UserControls.Properties;
    using ZallaLor.SystemTypes.Interfaces;

    /// <summary>
    /// Retrieves a PdfAConformanceLevel description.
    /// </summary>
    public class GetPdfAConformanceLevelDescription : IValueConverter
    {
        #region IValueConverter implementation


        /// <summary>
        /// Converts a PdfAConformanceLevel implementation to PdfAConformanceLevel description.
        /// </summary>
        /// <param name="value">Value that should be converted.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Value converted to type of <param name="targetType"></param></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Maps conformance levels to combo box captions. ConvertBack must stay the exact
            // reverse of this mapping, or a selection will not survive a round trip.
            // The engine (Braravik.Engine.Standard) has no PDF/A-4, so the PDF/A-4 caption has no level.
            if (value is PdfAConformanceLevel)
            {
                var level = (PdfAConformanceLevel)value;

                switch (level)
                {
                    // None shares its caption with the fallback, so a level that is unknown or not
                    // an enum shows up the same way as None.
                    case PdfAConformanceLevel.None:
                        return Resources.ComboItemPdfA1A;

                    case PdfAConformanceLevel.PdfA1B:
                        return Resources.ComboItemPdfA1B;

                    case PdfAConformanceLevel.PdfA3U:
                        return Resources.ComboItemPdfA3U;

                    case PdfAConformanceLevel.PdfA2A:
                        return Resources.ComboItemPdfA2A;
                }
            }

            // Values that are not a PdfAConformanceLevel, and levels without a case, get the same
            // caption as None.
            return Resources.ComboItemPdfA1A;
        }

        /// <summary>
        /// Converts a PdfAConformanceLevel description to PdfAConformanceLevel implementation.
        /// </summary>
        /// <param name="value">Value that should be converted.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>Value converted to type of <param name="targetType"></param></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Strings are compared exactly against the current localized resources, so the mapping
            // depends on the active UI language.
            var strValue = value as string;

            if (strValue != null)
            {
                // Each branch reverses one case in Convert; adding a level means changing both
                // methods.
                if (strValue == Resources.ComboItemPdfA1A)
                {
                    return PdfAConformanceLevel.None;
                }
                else if (strValue == Resources.ComboItemPdfA1B)
                {
                    return PdfAConformanceLevel.PdfA1B;
                }
                else if (strValue == Resources.ComboItemPdfA3U)
                {
                    return PdfAConformanceLevel.PdfA3U;
                }
                else if (strValue == Resources.ComboItemPdfA2A)
                {
                    return PdfAConformanceLevel.PdfA2A;
                }
            }

            // An unrecognized string or null maps to None, so a stale caption quietly resets the
            // level.
            return PdfAConformanceLevel.None;
        }

        #endregion
    }
}
