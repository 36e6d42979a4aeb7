/*
 * Chooses one of four settable brushes for a composition page by its CompositionType. This lets a
 * thumbnail's colour show whether it is a document page, a deleted page, an inserted blank page or
 * anything else. Until a brush property is set, the converter returns null for that case.
 */
namespace ZallaLor.Client.UserControls.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using ZallaLor.Client.UserControls.ViewModels;

    public class CompositionTypeToColorConverter : IValueConverter
    {
        /// <summary>
        /// The converter returns these instances themselves, not copies, so every bound element
        /// shares the same brush object.
        /// </summary>
        private SolidColorBrush documentColor;
        private SolidColorBrush deletedColor;
        private SolidColorBrush insertedBlankPageColor;
        private SolidColorBrush splitterPageColor;

        public SolidColorBrush DocumentColor
        {
            get { return documentColor; }
            set { documentColor = value; }
        }

        public SolidColorBrush DeletedColor
        {
            get { return deletedColor; }
            set { deletedColor = value; }
        }
        
        public SolidColorBrush InsertedBlankPageColor
        {
            get { return insertedBlankPageColor; }
            set { insertedBlankPageColor = value; }
        }

        public SolidColorBrush SplitterPageColor
        {
            get { return splitterPageColor; }
            set { splitterPageColor = value; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or one that is not a CompositionType skips the switch and ends at the
            // splitter brush.
            if (value is CompositionType)
            {
                var type = (CompositionType) value;

                // Only three types have their own brush. Every other value of the enumeration
                // falls out of the switch to SplitterPageColor.
                switch (type)
                {
                    case CompositionType.DocumentPage:
                        return DocumentColor;

                    case CompositionType.Deleted:
                        return DeletedColor;

                    case CompositionType.InsertedBlankPage:
                        return InsertedBlankPageColor;
                }
            }

            // fallback / default; just to be sure..
            return SplitterPageColor;
        }

        /// <summary>
        /// ConvertBack always throws, so two-way bindings are not supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
