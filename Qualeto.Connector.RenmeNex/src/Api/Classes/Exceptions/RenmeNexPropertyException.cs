namespace Qualeto.Connector.RenmeNex.Api.Classes.Exceptions
{
    /// <summary>
    /// Represents an exception thrown from the client to the caller
    /// that is associated with a specific property, implying that
    /// the failure is due to a constraint violation or other invalid
    /// reference made to a property on a class, and not the command
    /// type as general request.
    /// </summary>
    public class RenmeNexPropertyException : RenmeNexException
    {
        readonly string _propertyName;

        /// <summary>
        /// Gets the name of the property whose access may have triggered
        /// a constraint violation or other failure.
        /// </summary>
        public string PropertyName => _propertyName;

        /// <summary>
        /// Constructs the exception.
        /// </summary>
        /// <param name="propertyName">The name of the property to which
        /// this exception is likely to refer.</param>
        /// <param name="message">The error message.</param>
        public RenmeNexPropertyException(string propertyName, string message) : base (message)
        {
            _propertyName = propertyName;
        }
    }
}
