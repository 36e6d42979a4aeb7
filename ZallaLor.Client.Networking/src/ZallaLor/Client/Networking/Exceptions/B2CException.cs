/*
 * Exception type whose two constructors pass a message, and optionally an inner exception,
 * straight to Exception.
 */
using System;

namespace ZallaLor.Client.Networking.Exceptions
{
    public class B2CException : Exception
    {
        public B2CException(string message) : base(message)
        {
        }

        public B2CException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
