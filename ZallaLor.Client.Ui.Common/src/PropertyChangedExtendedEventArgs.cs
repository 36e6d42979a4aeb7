using System.ComponentModel;

namespace ZallaLor.Client.Ui.Common
{   
    /// <summary>
    /// Provides data for a property change, including the old and new values.
    /// </summary>
    public class PropertyChangedExtendedEventArgs<T> : PropertyChangedEventArgs
    {
        private readonly T _oldValue;
        private readonly T _newValue;

        /// <summary>
        /// Gets the old value of the property.
        /// </summary>
        /// <value>The old value of the changed property.</value>
        public virtual T OldValue
        {
            get { return _oldValue; }
        }

        /// <summary>
        /// Gets the new value of the property.
        /// </summary>
        /// <value>The new value of the changed property.</value>
        public virtual T NewValue
        {
            get { return _newValue; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyChangedExtendedEventArgs{T}"/> class.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        public PropertyChangedExtendedEventArgs(string propertyName, T oldValue, T newValue)
            : base(propertyName)
        {
            _oldValue = oldValue;
            _newValue = newValue;
        }
    }
}
