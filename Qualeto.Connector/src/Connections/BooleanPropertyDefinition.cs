#region Module Imports

using System;

using Qualeto.Connector.Properties;
using Qualeto.Types;
using Qualeto.Types.Connections;

#endregion // Module Imports

namespace Qualeto.Connector.Connections
{
    /// <summary>
    /// Defines a Boolean property for the connector.
    /// </summary>
    public class BooleanPropertyDefinition : PropertyDefinition, IBooleanPropertyDefinition
    {
        #region Private fields

        private Func<bool?, IValidationErrors> customValidator;
        private readonly bool? defaultValue;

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
		/// <param name="defaultValue">The default value of the property.</param>
		public BooleanPropertyDefinition(Guid id, string name, string displayName, string description, PropertyScope scope, bool isRequired = true, bool? defaultValue = null)
            : base(id, name, displayName, description, PropertyType.Boolean, scope, isRequired)
        {
            this.defaultValue = defaultValue;
        }

        #endregion // Constructors

        #region IBooleanPropertyDefinition Members

        /// <summary>
        /// Gets or sets a custom validator.
        /// </summary>
        /// <value>Checks that the property value satisfies some conditions or not.</value>
        public Func<bool?, IValidationErrors> CustomValidator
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
        public bool? DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
        }

        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>The validation results.</returns>
        public IValidationErrors Validate(bool? value)
        {
            this.ValidationErrors.Clear();

            if (this.IsRequired && !value.HasValue)
            {
                this.ValidationErrors.Add(this.Id.ToString(), Resources.RequiredValue);
            }

            this.AddValidationErrors(this.customValidator?.Invoke(value));

            return this.ValidationErrors;
        }

        #endregion // IBooleanPropertyDefinition Members
    }
}
