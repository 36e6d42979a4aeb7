namespace ZallaLor.Common.Exceptions
{
    /// <summary>
    /// Base exception for client session
    /// </summary>
    public class ClientSessionException : SocketException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ClientSessionException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ClientSessionException(string message)
            : base(message)
        {
        }
    }
}
