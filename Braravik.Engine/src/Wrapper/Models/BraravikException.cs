/*
 * Exception type internal to the wrapper, with the standard constructors plus one that fills a
 * composite format string with a single argument.
 */
using System;

namespace Braravik.Engine.Wrapper.Models
{
    internal class BraravikException : Exception
    {
        public BraravikException()
        {
        }

        public BraravikException(string message) : base(message)
        {
        }

        /// <summary>
        /// For example, message "Missing {0}" with argument1 "x" gives "Missing x".
        /// </summary>
        public BraravikException(string message, string argument1)
            : base(string.Format(message, argument1))
        {
        }

        public BraravikException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
