/*
 * Maps a ProgressState to a visibility, image or brush for one-way binding; every ConvertBack
 * throws NotSupportedException. Each converter first checks that the bound value is a
 * ProgressState and returns a fixed fallback for anything else, including null. The two visibility
 * converters are opposites, and both use Hidden, so the hidden element keeps its layout space. The
 * image and brush converters return values from settable properties, and ErrorImage or ErrorColour
 * stands in for unrecognised input.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using ZallaLor.Ui.Common.Types;

namespace ZallaLor.Ui.Common.Converters
{
    /// <summary>
    /// Inverse of ProgressStateToVisibilityConverter: only Busy gives Hidden, and any other input
    /// gives Visible. For example, null shows the content until a Busy state arrives.
    /// </summary>
    public class NotProgressStateToVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ProgressState progressState))
                return Visibility.Visible;

            switch (progressState)
            {
                case ProgressState.Busy:
                    return Visibility.Hidden;
                
                default:
                    return Visibility.Visible;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Only ProgressState.Busy gives Visible. Done, Error, NotStarted, Cancelled and
    /// non-ProgressState values all give Hidden.
    /// </summary>
    public class ProgressStateToVisibilityConverter : IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ProgressState progressState))
                return Visibility.Hidden;

            switch (progressState)
            {
                case ProgressState.Busy:
                    return Visibility.Visible;

                default:
                    return Visibility.Hidden;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    public class ProgressStateToImageSourceConverter : IValueConverter
    {
        /// <summary>
        /// Any image left unset is null, and that null is what the converter returns for its state.
        /// </summary>
        public ImageSource BusyImage { get; set; }
        public ImageSource DoneImage { get; set; }
        public ImageSource ErrorImage { get; set; }
        public ImageSource CancelledImage { get; set; }
        public ImageSource NotStartedImage { get; set; }

        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null or non-ProgressState value is treated like an error, so the error image
            // shows.
            if (!(value is ProgressState progressState))
                return ErrorImage;

            switch (progressState)
            {
                case ProgressState.Busy:
                    return BusyImage;

                case ProgressState.Done:
                    return DoneImage;

                case ProgressState.Error:
                    return ErrorImage;

                case ProgressState.NotStarted:
                    return NotStartedImage;

                case ProgressState.Cancelled:
                    return CancelledImage;

                // Reached for a ProgressState value outside the five handled members, such as an
                // integer cast to the enum.
                default:
                    return ErrorImage;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Follows ProgressStateToImageSourceConverter case for case, returning brushes instead of
    /// images, with ErrorColour as the fallback.
    /// </summary>
    public class ProgressStateToSolidColourBrushConverter : IValueConverter
    {
        /// <summary>
        /// Any brush left unset is null, and that null is returned for its state.
        /// </summary>
        public SolidColorBrush BusyColour { get; set; }
        public SolidColorBrush DoneColour { get; set; }
        public SolidColorBrush ErrorColour { get; set; }
        public SolidColorBrush NotStartedColour { get; set; }
        public SolidColorBrush CancelledColour { get; set; }

        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is ProgressState progressState))
                return ErrorColour;

            switch (progressState)
            {
                case ProgressState.Busy:
                    return BusyColour;

                case ProgressState.Done:
                    return DoneColour;

                case ProgressState.Error:
                    return ErrorColour;

                case ProgressState.NotStarted:
                    return NotStartedColour;

                case ProgressState.Cancelled:
                    return CancelledColour;

                // Also catches enum values outside the five named members, matching the
                // non-ProgressState fallback above.
                default:
                    return ErrorColour;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
