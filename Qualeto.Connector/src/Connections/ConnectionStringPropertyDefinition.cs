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
    /// Defines a connection string property for the connector.
    /// </summary>
    public class ConnectionStringPropertyDefinition : PropertyDefinition, IConnectionStringPropertyDefinition
    {
        #region Private fields

        private Func<ConnectionString, IValidationErrors> customValidator;
        private readonly ConnectionString defaultValue;
        private int maxLength;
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
        public ConnectionStringPropertyDefinition(Guid id, string name, string displayName, string description, PropertyScope scope, bool isRequired = true, int maxLength = int.MaxValue, Regex validator = null, ConnectionString defaultValue = null)
            : base(id, name, displayName, description, PropertyType.ConnectionString, scope, isRequired)
        {
            this.defaultValue = defaultValue;
            this.MaxLength = maxLength;
            this.Validator = validator;
        }

        #endregion // Constructors

        #region IConnectionStringPropertyDefinition Members

        /// <summary>
        /// Gets or sets a custom validator.
        /// </summary>
        /// <value>Checks that the property value satisfies some conditions or not.</value>
        public Func<ConnectionString, IValidationErrors> CustomValidator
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
        public ConnectionString DefaultValue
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
        public IValidationErrors Validate(ConnectionString value)
        {
            this.ValidationErrors.Clear();

            if (this.IsRequired)
            {
                if (((value != null ? value.Value : null) ?? string.Empty).Trim().Length == 0) this.ValidationErrors.Add(this.Id.ToString(), Resources.RequiredValue);
            }

            if (((value != null) ? value.Value?.Length ?? 0 : 0) > this.MaxLength) this.ValidationErrors.Add(this.Id.ToString(), Resources.ValueExceedsMaximumLength + this.MaxLength);

            if ((this.Validator != null) && !this.Validator.IsMatch((value != null ? value.Value : null) ?? String.Empty)) this.ValidationErrors.Add(this.Id.ToString(), Resources.ValueDoesNotMatchExpectedFormat + this.Validator.ToString());

            this.AddValidationErrors(this.customValidator?.Invoke(value));

            return this.ValidationErrors;
        }

        #endregion // IConnectionStringPropertyDefinition Members
    }
}
