using System;

namespace Qualeto.Connector
{
    /// <summary>
    /// Represents an exception when working with the connectors.
    /// </summary>
    public class ConnectorException : Exception
    {
        /// <summary>
        /// Creates an excception.
        /// </summary>
        /// <param name="message">The error message.</param>
        public ConnectorException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Creates an excception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="e">The error that has raised this error.</param>
        public ConnectorException(string message, Exception e)
            : base(message, e)
        {
        }
    }
}
