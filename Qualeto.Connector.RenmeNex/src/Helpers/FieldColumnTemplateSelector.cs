/*
 * Chooses the editing template for a metadata field from its repository data type, using four
 * templates assigned through the properties.
 */
using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
using Qualeto.Connector.RenmeNex.Models;
using System.Windows;
using System.Windows.Controls;
using TextBox = System.Windows.Controls.TextBox;

namespace Qualeto.Connector.RenmeNex.Helpers
{
    public class FieldColumnTemplateSelector : DataTemplateSelector
    {
        private DataTemplate stringField;
        private DataTemplate boolField;
        private DataTemplate dateField;
        private DataTemplate collectionField;

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Non-field items and unlisted data types return null, leaving the choice to WPF's
            // default behaviour.
            if(!(item is DocumentField field))
               return null;

            switch(field.DataType)
            {
                case "d:text":
                    if(field.Constraint == null)
                        return StringField;
                    // A text field gets the collection template only when its constraint is a list
                    // with at least one allowed value; other constraints, or an empty list, keep
                    // the string template.
                    if(field.Constraint.Parameters is ListParameters p &&
                       p.AllowedValues.Values.Length > 0)
                        return CollectionField;
                    return StringField;
                case "d:boolean":
                    return BoolField;
                case "d:date":
                    return DateField;
                default:
                    return null;
            }
        }

        /// <summary>
        /// An unset template is null, and null is then what the selector returns for that type.
        /// </summary>
        public DataTemplate StringField
        {
            get => stringField;
            set => stringField = value;
        }

        public DataTemplate BoolField
        {
            get => boolField;
            set => boolField = value;
        }

        public DataTemplate DateField
        {
            get => dateField;
            set => dateField = value;
        }

        public DataTemplate CollectionField
        {
            get => collectionField;
            set => collectionField = value;
        }
    }
}
