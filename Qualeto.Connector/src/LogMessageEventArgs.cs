#region Module Imports

using System;

#endregion // Module Imports

namespace Qualeto.Connector
{
    /// <summary>
    /// Provides data for the LogMessage event of the connector.
    /// </summary>
    public class LogMessageEventArgs : EventArgs
    {
        #region Constructors

        /// <summary>
        /// Creates an instance of the type.
        /// </summary>
        /// <param name="logType">The type of the log message.</param>
        /// <param name="logMessage">The log message text</param>
        public LogMessageEventArgs(LogType logType, string logMessage)
        {
            this.LogType = logType;
            this.LogMessage = logMessage;
        }

        #endregion // Constructors

        #region Properties

        /// <summary>
        /// Gets the type of the log message.
        /// </summary>
        public LogType LogType
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the log message text
        /// </summary>
        public string LogMessage
        {
            get;
            private set;
        }

        #endregion // Properties
    }
}
