#region Module Imports

using System;
using System.Text.RegularExpressions;

using Qualeto.Connector.Properties;
using Qualeto.Types;
using Qualeto.Types.Connections;

#endregion // Module Imports

namespace Qualeto.Connector.Connections
{
    /// <summary>
    /// Defines a string property for the connector.
    /// </summary>
    public class StringPropertyDefinition : PropertyDefinition, IStringPropertyDefinition
    {
        #region Private fields

        private Func<string, IValidationErrors> customValidator;
        private readonly string defaultValue;
        private int maxLength;
        private readonly PropertyButtons showButtons;
        private Regex validator;

        #endregion // Private fields

		#region Constructors

		/// <summary>
		/// Creates an instance of the type.
		/// </summary>
		/// <param name="id">The identifier of the property (the GUID string).</param>
		/// <param name="name">The man-readable name of the property.</param>
		/// <param name="displayName">The man-readable name of the property to be used in the user interface.</param>
		/// <param name="description">The man-readable description of the property to be used in the user interface.</param>
		/// <param name="scope">The property scone.</param>
		/// <param name="isRequired">Indicates whether the property value must by provided by a user.</param>
		/// <param name="maxLength">The maximum string length of the property value.</param>
		/// <param name="validator">The string validator.</param>
		/// <param name="defaultValue">The default value of the property.</param>
		/// <param name="showButtons">Specifies which button to show beside the property.</param>
		public StringPropertyDefinition(Guid id, string name, string displayName, string description, PropertyScope scope, bool isRequired = true, int maxLength = int.MaxValue, Regex validator = null, string defaultValue = null, PropertyButtons showButtons = PropertyButtons.None)
            : base(id, name, displayName, description, PropertyType.String, scope, isRequired)
        {
            this.defaultValue = defaultValue;
            this.MaxLength = maxLength;
            this.showButtons = showButtons;
            this.Validator = validator;
        }

		#endregion // Constructors

		#region IStringPropertyDefinition Members

		/// <summary>
        /// Gets or sets a custom validator.
        /// </summary>
        /// <value>Checks that the property value satisfies some conditions or not.</value>
        public Func<string, IValidationErrors> CustomValidator
        {
            get
            {
                return this.customValidator;
            }
            set
            {
                this.customValidator = value;
            }
        }

        /// <summary>
        /// Gets the default value of the property.
        /// </summary>
        public string DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
        }

        /// <summary>
        /// Gets or sets the maximum length of the property value.
        /// </summary>
        public int MaxLength
        {
            get
            {
                return this.maxLength;
            }
            set
            {
                this.maxLength = value;
            }
        }

        /// <summary>
        /// Gets the buttons to be shown in the user interface.
        /// </summary>
        public PropertyButtons ShowButtons
        {
            get
            {
                return this.showButtons;
            }
        }

        /// <summary>
        /// Gets or sets a validator of the string value.
        /// </summary>
        public Regex Validator
        {
            get
            {
                return this.validator;
            }
            set
            {
                this.validator = value;
            }
        }

        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>The validation results.</returns>
        public IValidationErrors Validate(string value)
        {
            this.ValidationErrors.Clear();

            if (this.IsRequired)
            {
                if ((value != null ? value.Trim().Length : 0) == 0) this.ValidationErrors.Add(this.Id.ToString(), Resources.RequiredValue);
            }

            if ((value?.Length ?? 0) > this.MaxLength) this.ValidationErrors.Add(this.Id.ToString(), Resources.ValueExceedsMaximumLength + this.MaxLength);

            if ((this.Validator != null) && !this.Validator.IsMatch(value ?? string.Empty)) this.ValidationErrors.Add(this.Id.ToString(), Resources.ValueDoesNotMatchExpectedFormat + this.Validator.ToString());

            this.AddValidationErrors(this.customValidator?.Invoke(value));

            return this.ValidationErrors;
        }

        #endregion // IStringPropertyDefinition Members
    }
}
