using System;

namespace ZallaLor.Client.Networking
{
    /// <summary>
    /// Service is not configured properly
    /// </summary>
    public class NotConfiguredException : Exception
    {
        /// <summary>
        /// Thrown by B2CHelpers when the returned id token cannot be parsed as a JWT.
        /// </summary>
        public NotConfiguredException(string message) : base(message)
        {
        }
    }
}
