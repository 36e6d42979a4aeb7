#region Module Imports

using System;
using System.Reflection;

using Qualeto.Types;
using Qualeto.Types.Connections;

#endregion // Module Imports

namespace Qualeto.Connector.Connections
{
    /// <summary>
    /// Represents a property of the connector.
    /// The property can be used, e.g. to save its value as
    /// a custom setting of the connector instance.
    /// </summary>
    public abstract class PropertyDefinition : IPropertyDefinition
    {
        #region Private fields

        private readonly string description;
        private readonly string displayName;
        private readonly Guid id;
        private bool isRequired;
        private readonly string name;
        private readonly PropertyScope scope;
        private readonly PropertyType type;
        private readonly ValidationErrors validationErrors = new ValidationErrors();

        #endregion // Private fields

        #region Constructors

        /// <summary>
        /// Initializes an instance of the type.
        /// </summary>
        /// <param name="id">The identifier of the property (the GUID string).</param>
        /// <param name="name">The man-readable name of the property.</param>
        /// <param name="displayName">The man-readable name of the property to be used in the user interface.</param>
        /// <param name="description">The man-readable description of the property to be used in the user interface.</param>
        /// <param name="type">The property type.</param>
        /// <param name="scope">The property scope, such as <see cref="PropertyScope.Private" /> or <see cref="PropertyScope.Secret" /></param>
        /// <param name="isRequired">Indicates whether the property value must by provided by a user.</param>
        protected PropertyDefinition(Guid id, string name, string displayName, string description, PropertyType type, PropertyScope scope, bool isRequired)
        {
            this.description = description;
            this.displayName = displayName;
            this.id = id;
            this.IsRequired = isRequired;
            this.name = name;
            this.scope = scope;
            this.type = type;
        }

        #endregion // Constructors

        #region IPropertyDefinition Members

        /// <summary>
        /// Gets the man-readable description of the property to be used in the user interface.
        /// </summary>
        public string Description
        {
            get
            {
                return this.description;
            }
        }

        /// <summary>
        /// Gets the man-readable name of the property to be used in the user interface.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.displayName;
            }
        }

        /// <summary>
        /// Gets the identifier of the property.
        /// </summary>
        public Guid Id
        {
            get
            {
                return this.id;
            }
        }

        /// <summary>
        /// Gets or sets Indicates whether the property value must by provided by a user.
        /// </summary>
        public bool IsRequired
        {
            get
            {
                return this.isRequired;
            }
            set
            {
                this.isRequired = value;
            }
        }

        /// <summary>
        /// Gets the man-readable name of the property.
        /// </summary>
        public string Name
        {
            get
            {
                return this.name;
            }
        }

        /// <summary>
        /// Gets the property scope, such as <see cref="PropertyScope.Private" /> or <see cref="PropertyScope.Secret" />.
        /// </summary>
        public PropertyScope Scope
        {
            get
            {
                return this.scope;
            }
        }

        /// <summary>
        /// The property value type.
        /// </summary>
        public PropertyType Type
        {
            get
            {
                return this.type;
            }
        }

        #endregion // IPropertyDefinition Members

        #region Properties

        /// <summary>
        /// Gets the list of validation errors.
        /// </summary>
        protected ValidationErrors ValidationErrors
        {
            get
            {
                return this.validationErrors;
            }
        }

        #endregion // Properties

        #region Methods

        /// <summary>
        /// Adds the specified validation error to the validation error list.
        /// </summary>
        /// <param name="validationErrors">The validation error list to add.</param>
        protected void AddValidationErrors(IValidationErrors validationErrors)
        {
            if (validationErrors == null) return;
            foreach (var error in validationErrors.Errors)
            {
                this.ValidationErrors.Add(error);
            }
        }

        /// <summary>
        /// Gets the default value or null.
        /// </summary>
        public object GetDefaultValue()
        {
            var defaultValue = this.GetType().GetProperty(nameof(IStringPropertyDefinition.DefaultValue));
            if (defaultValue == null) return null;
            return defaultValue.GetValue(this, null);
        }

        #endregion // Methods
    }
}
