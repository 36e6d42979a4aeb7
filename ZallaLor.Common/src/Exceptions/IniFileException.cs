namespace ZallaLor.Common.Exceptions
{
    using System;

    /// <summary>
    /// Exception which is thrown by ini file handling
    /// </summary>
    public class IniFileException : ZallaLorException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IniFileException"/> class.
        /// </summary>
        public IniFileException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="IniFileException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public IniFileException(string message)
            : base(message)
        {
        }
    }
}
