using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Windows;
using ZallaLor.Client.Ui.Common;

namespace ZallaLor.Client.Ui.Common.ViewModels
{
    /// <summary>
    /// Base for view models that raise PropertyChanged themselves and run extra clean-up through
    /// OnDispose when Dispose is called.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged, IDisposable
    {
        private readonly Window _owner;
        private bool _throwOnInvalidPropertyName;

        protected Window Owner => _owner;

        /// <summary>
        /// The owner window is optional and stays null when none is passed; derived classes must
        /// check Owner before using it.
        /// </summary>
        protected ViewModelBase(Window owner = null)
        {
            _owner = owner;
        }

        /// <summary>
        ///     Warns the developer if this Object does not have
        ///     a public property with the specified name.
        /// </summary>
        [Conditional("DEBUG")]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this Object.
            if (string.IsNullOrEmpty(propertyName)) return;

            // Only looks the name up. A missing name throws just when ThrowOnInvalidPropertyName
            // is true, and in non-DEBUG builds the whole call is removed.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                if (ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        /// <summary>
        ///     Returns whether an exception is thrown
        ///     when an invalid property name is passed to the VerifyPropertyName method.
        ///     The default value is false.
        /// </summary>
        protected virtual bool ThrowOnInvalidPropertyName
        {
            get { return _throwOnInvalidPropertyName; }
            set { _throwOnInvalidPropertyName = value; }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        ///     Raised when a property on this object has a new value.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Raises this object's PropertyChanged event.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Raises this object's PropertyChanged event.
        /// </summary>
        public virtual void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The sender is passed on as given, so a handler may receive an object other than this
            // one.
            PropertyChanged?.Invoke(sender, e);
        }

        /// <summary>
        ///     Raises PropertyChanged for a property computed from others (e.g. a visibility).
        /// </summary>
        /// <summary>
        /// Raises PropertyChanged for the property the expression names, e.g. () => Name.
        /// </summary>
        protected void OnPropertyChanged<T>(Expression<Func<T>> expression)
        {
            OnPropertyChanged(GetPropertyName(expression));
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected void SetNotifyingProperty<T>(Expression<Func<T>> expression, ref T field, T value)
        {
            // A null field never counts as equal, so setting null over null still raises the
            // event. A value type is compared through Equals.
            if (field != null && field.Equals(value))
                return;

            var oldValue = field;

            field = value;

            // Listeners can cast the args to PropertyChangedExtendedEventArgs<T> to read the old
            // and the new value.
            OnPropertyChanged(this, new PropertyChangedExtendedEventArgs<T>(GetPropertyName(expression), oldValue, value));
        }

        protected string GetPropertyName<T>(Expression<Func<T>> expression)
        {
            // Only a plain member access such as () => Name works here; any other lambda body
            // makes the cast throw InvalidCastException.
            MemberExpression body = (MemberExpression)expression.Body;
            string propertyName = body.Member.Name;
            return propertyName;
        }

        #endregion // INotifyPropertyChanged Members

        /// <summary>
        /// Invoked when this object is being removed from the application
        /// and will be subject to garbage collection.
        /// </summary>
        public void Dispose()
        {
            OnDispose();
        }

        /// <summary>
        /// Child classes can override this method to perform 
        /// clean-up logic, such as removing event handlers.
        /// </summary>
        protected virtual void OnDispose()
        {
        }

    }
}
