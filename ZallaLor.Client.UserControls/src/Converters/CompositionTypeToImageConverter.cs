/*
 * Selects the Image element shown for a page from its CompositionType by returning whichever of
 * four properties set from XAML matches. Convert reads those properties on each call and hands
 * back the stored instance itself, so every binding with the same type gets the same Image object;
 * ConvertBack always throws.
 */
namespace ZallaLor.Client.UserControls.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using ZallaLor.Client.UserControls.ViewModels;

    /// <summary>
    /// Same mapping as CompositionTypeToColorConverter, but it returns Image elements. Images left
    /// unset come back as null.
    /// </summary>
    public class CompositionTypeToImageConverter : IValueConverter
    {
        /// <summary>
        /// These backing fields stay null until the matching property is set, and that null is what
        /// Convert then returns.
        /// </summary>
        private Image documentImage;
        private Image deletedImage;
        private Image insertedBlankPageImage;
        private Image splitterPageImage;

        public Image DocumentImage
        {
            get { return documentImage; }
            set { documentImage = value; }
        }

        public Image DeletedImage
        {
            get { return deletedImage; }
            set { deletedImage = value; }
        }
        
        public Image InsertedBlankPageImage
        {
            get { return insertedBlankPageImage; }
            set { insertedBlankPageImage = value; }
        }

        public Image SplitterPageImage
        {
            get { return splitterPageImage; }
            set { splitterPageImage = value; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The type check comes first so that null or other values never reach the unboxing
            // cast below, which would throw.
            if (value is CompositionType)
            {
                var type = (CompositionType) value;

                // SplitterPage, any undefined value and anything that is not a CompositionType all
                // end at the fallback.
                switch (type)
                {
                    case CompositionType.DocumentPage:
                        return DocumentImage;

                    case CompositionType.Deleted:
                        return DeletedImage;

                    case CompositionType.InsertedBlankPage:
                        return InsertedBlankPageImage;
                }
            }

            // fallback / default; just to be sure..
            return SplitterPageImage;
        }

        /// <summary>
        /// An image cannot be mapped back to a composition type, so this converter only serves
        /// one-way bindings.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
