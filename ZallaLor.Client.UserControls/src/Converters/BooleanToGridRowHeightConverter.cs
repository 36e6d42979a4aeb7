/*
 * Turns a bool into a grid row height, so a row is shown at the configured RowHeight or collapsed
 * to zero. The height and the inversion are both set through properties.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace ZallaLor.Client.UserControls.Converters
{
    [ValueConversion(typeof(bool), typeof(GridLength))]
    public partial class BooleanToGridRowHeightConverter : IValueConverter
    {
        #region Properties

        private bool _inverted;

        private GridLength _rowHeight;
        public bool Inverted { get { return _inverted; } set { _inverted = value; } }

        public GridLength RowHeight { get { return _rowHeight; } set { _rowHeight = value; } }

        #endregion

        /// <summary>
        /// True gives RowHeight and false a collapsed row; Inverted swaps the two.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // With Inverted false, true gives RowHeight and false gives 0; with Inverted true, the
            // two swap. A null or non-bool value always gives 0, whatever Inverted is.
            return value is bool visible && visible != Inverted ? RowHeight : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Passes the height back unchanged instead of turning it into a bool.
            return value;
        }
    }
}
