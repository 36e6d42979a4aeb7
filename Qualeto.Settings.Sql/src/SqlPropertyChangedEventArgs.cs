using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Provides data for the PropertyChanged event of a SQL object with support for tracing.
    /// </summary>
    public class SqlPropertyChangedEventArgs<T> : PropertyChangedEventArgs
    {
        private readonly T _newValue;
        private readonly T _oldValue;

        public SqlPropertyChangedEventArgs(T oldValue, T newValue, [CallerMemberName] string propertyName = "") : base(propertyName)
        {
            _oldValue = oldValue;
            _newValue = newValue;
        }

        /// <summary>
        /// Gets the New Value of the property.
        /// </summary>
        public T NewValue => _newValue;

        /// <summary>
        /// Gets the Old Value of the property.
        /// </summary>
        public T OldValue => _oldValue;
    }
}
