#region Module Imports

using System;

using Qualeto.Connector.Properties;
using Qualeto.Types;
using Qualeto.Types.Connections;

#endregion // Module Imports

namespace Qualeto.Connector.Connections
{
    /// <summary>
    /// Defines an integer property for the connector.
    /// </summary>
    public class IntegerPropertyDefinition : PropertyDefinition, IIntegerPropertyDefinition
    {
        #region Private fields

        private Func<int?, IValidationErrors> customValidator;
        private readonly int? defaultValue;
        private int maxValue;
        private int minValue;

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
        /// <param name="minValue">The minimum possible value of the property.</param>
        /// <param name="maxValue">The maximum possible value of the property.</param>
        /// <param name="defaultValue">The default value of the property.</param>
        public IntegerPropertyDefinition(Guid id, string name, string displayName, string description, PropertyScope scope, bool isRequired = true, int minValue = int.MinValue, int maxValue = int.MaxValue, int? defaultValue = null)
            : base(id, name, displayName, description, PropertyType.Integer, scope, isRequired)
        {
            this.defaultValue = defaultValue;
            this.MaxValue = maxValue;
            this.MinValue = minValue;
        }

        #endregion // Constructors

        #region IIntegerPropertyDefinition Members

        /// <summary>
        /// Gets or sets a custom validator.
        /// </summary>
        /// <value>Checks that the property value satisfies some conditions or not.</value>
        public Func<int?, IValidationErrors> CustomValidator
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
        public int? DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
        }

        /// <summary>
        /// Gets or sets the maximum possible value of the property.
        /// </summary>
        public int MaxValue
        {
            get
            {
                return this.maxValue;
            }
            set
            {
                this.maxValue = value;
            }
        }

        /// <summary>
        /// Gets or sets the minimum possible value of the property.
        /// </summary>
        public int MinValue
        {
            get
            {
                return this.minValue;
            }
            set
            {
                this.minValue = value;
            }
        }

        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>The validation results.</returns>
        public IValidationErrors Validate(int? value)
        {
            this.ValidationErrors.Clear();

            if (this.IsRequired && !value.HasValue)
            {
                this.ValidationErrors.Add(this.Id.ToString(), Resources.RequiredValue);
            }

            if ((value < this.MinValue) || (value > this.MaxValue))
            {
                this.ValidationErrors.Add(this.Id.ToString(), Resources.ValueOutOfRange + this.MinValue + "..." + this.MaxValue);
            }

            this.AddValidationErrors(this.customValidator?.Invoke(value));

            return this.ValidationErrors;
        }

        #endregion // IIntegerPropertyDefinition Members
    }
}
