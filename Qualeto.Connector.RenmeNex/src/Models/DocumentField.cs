/*
 * Models one document field for data binding and checks it through IDataErrorInfo. Every property
 * is set through the base class's SetNotifyingProperty. The indexer checks only Expression, first
 * against DataType and then against Constraint. It returns the first failure text and sets
 * HasErrors, and a null return means the value passed.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace Qualeto.Connector.RenmeNex.Models
{
    public class DocumentField : ViewModelBase, IDataErrorInfo
    {
        /// <summary>
        ///     Gets the property name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get => _name; set => SetNotifyingProperty(() => Name, ref _name, value); }

        /// <summary>
        ///     Gets the property title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get => _title; set => SetNotifyingProperty(() => Title, ref _title, value); }

        /// <value>The expression.</value>
        public string Expression { get => _expression; set => SetNotifyingProperty(() => Expression, ref _expression, value); }

        /// <summary>
        ///     Gets the property data type.
        /// </summary>
        /// <value>The type of the data.</value>
        public string DataType { get => _dataType; set => SetNotifyingProperty(() => DataType, ref _dataType, value); }

        /// <summary>
        ///     Gets a value indicating whether this instance is mandatory.
        /// </summary>
        /// <value><c>true</c> if this instance is mandatory; otherwise, <c>false</c>.</value>
        public bool IsMandatory { get => _isMandatory; set => SetNotifyingProperty(() => IsMandatory, ref _isMandatory, value); }

        /// <summary>
        ///     Gets the default value.
        /// </summary>
        /// <value>The default value.</value>
        public string DefaultValue { get => _defaultValue; set => SetNotifyingProperty(() => DefaultValue, ref _defaultValue, value); }

        /// <summary>
        ///     Gets the constraint if exists.
        /// </summary>
        /// <value>The property constraint.</value>
        public Constraint Constraint { get => _constraint; set => SetNotifyingProperty(() => Constraint, ref _constraint, value); }

        /// <summary>
        /// Reflects only the most recent indexer call, because every call starts by resetting it.
        /// </summary>
        public bool HasErrors { get => _hasErrors; set => SetNotifyingProperty(() => HasErrors, ref _hasErrors, value); }

        public string this[string columnName]
        {
            get
            {
                // The reset comes before the column test, so asking about any other column also
                // clears the flag.
                HasErrors = false;

                if (columnName != nameof(Expression)) return null;
                // An optional blank value passes. A mandatory blank value still goes through the
                // checks below, so "" fails for d:long but passes for a type with no parsing and
                // no constraint.
                if((!IsMandatory) && string.IsNullOrWhiteSpace(Expression))
                    return null;


                long l;
                // Both integer types are parsed as long with the current culture, so "3000000000"
                // passes for d:int.
                if ( DataType == "d:long" || DataType == "d:int" )
                {
                    if ( !long.TryParse(Expression, out l) )
                    {
                        HasErrors = true;
                        return "ERR_INVALID_NUMBER";
                    }
                }

                double d;
                if ( DataType == "d:float" || DataType == "d:double" )
                {
                    // The invariant culture and NumberStyles.Any accept, for example, "1,234.5" as
                    // 1234.5 whatever the user's locale.
                    if ( !double.TryParse(Expression, NumberStyles.Any, CultureInfo.InvariantCulture, out d) )
                    {
                        HasErrors = true;
                        return "ERR_INVALID_NUMBER";
                    }
                }

                DateTime dt;
                if ( DataType == "d:datetime" || DataType == "d:date" )
                {
                    // Uses the current culture, so the date forms accepted depend on the machine's
                    // settings.
                    if ( !DateTime.TryParse(Expression, out dt) )
                    {
                        HasErrors = true;
                        return "ERR_INVALID_DATE";
                    }
                }

                bool b;
                // Accepts only "true" or "false" in any letter case, not "1" or "yes".
                if ( DataType == "d:boolean" )
                {
                    if ( !bool.TryParse(Expression, out b) )
                    {
                        HasErrors = true;
                        return "ERR_INVALID_BOOL";
                    }
                }

                // Constraint checks run only after the type checks pass; a null Constraint or an
                // unrecognised Type skips them.
                switch ( Constraint?.Type )
                {
                    case "LIST":
                        // Other parameter types give null here and skip the check; otherwise the
                        // match is exact and case-sensitive.
                        string[] values =
                            ( Constraint.Parameters as ListParameters )?.AllowedValues.Values;
                        if ( values != null &&
                             !Array.Exists(values, listValue => listValue == Expression) )
                        {
                            HasErrors = true;
                            return "ERR_INVALID_CONSTRAINT";
                        }

                        break;
                    case "REGEX":
                        string regEx = ( Constraint.Parameters as RegexParameters )?.Expression;
                        bool? requiresMatch =
                            ( Constraint.Parameters as RegexParameters )?.RequiresMatch;

                        // The pattern is compiled again on every validation call. When
                        // requiresMatch is null or false, no match is required, and a null
                        // Expression is tested as an empty string.
                        Regex regEx2 = new Regex(regEx);

                        if ( requiresMatch == true && !regEx2.IsMatch(Expression ?? string.Empty) )
                        {
                            HasErrors = true;
                            return "The value does not satisfy the regular expression constraint";
                        }


                        break;
                    case "MINMAX":
                        decimal? minDecVal =
                            ( Constraint.Parameters as MinMaxParameters )?.MinValue;
                        decimal? maxDecVal =
                            ( Constraint.Parameters as MinMaxParameters )?.MaxValue;

                        // A value that does not parse as a decimal passes both bounds; with min 1
                        // and max 10, "0" fails the minimum, "11" fails the maximum and "abc"
                        // passes.
                        bool tryDecParse = decimal.TryParse(Expression, out decimal decVal);

                        if ( minDecVal != null && ( tryDecParse && decVal < minDecVal ) )
                        {
                            HasErrors = true;
                            return "The value is smaller than the minimum allowed value";
                        }

                        if ( maxDecVal != null && ( tryDecParse && decVal > maxDecVal ) )
                        {
                            HasErrors = true;
                            return "ERR_INVALID_MAX_VALUE_CONSTRAINT";
                        }

                        break;
                    case "LENGTH":
                        long? maxLengthVal =
                            ( Constraint.Parameters as LengthParameters )?.MaxLength;
                        long? minLengthVal =
                            ( Constraint.Parameters as LengthParameters )?.MinLength;

                        // A limit of 0 means none, and a null limit also skips because comparing
                        // with null is false; with a minimum of 3, "ab" fails and a null
                        // Expression counts as length 0.
                        if ( minLengthVal != 0 && ( ( Expression ?? string.Empty ).Length < minLengthVal ) )
                        {
                            HasErrors = true;
                            return "The value is larger than the maximum allowed value";
                        }

                        if ( maxLengthVal != 0 && ( ( Expression ?? string.Empty ).Length > maxLengthVal ) )
                        {
                            HasErrors = true;
                            return "Value exceeds the maximum allowable amount of characters.";
                        }

                        break;
                }
                return null;
            }
        }

        /// <summary>
        /// Never assigned, so it always reads null and only the indexer reports errors.
        /// </summary>
        public string Error { get; }

        public DocumentField() : base(null)
        {
        }

        private string _name;
        private string _title;
        private string _expression;
        private string _dataType;
        private bool _isMandatory;
        private string _defaultValue;
        private Constraint _constraint;
        private bool _hasErrors;
    }
}
