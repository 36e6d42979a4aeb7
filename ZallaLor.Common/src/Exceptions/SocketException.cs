/*
 * Plain message-only exception that ClientSessionException and its IO buffer errors derive from.
 */
namespace ZallaLor.Common.Exceptions
{
    /// <summary>
    /// Distinct from System.Net.Sockets.SocketException, which shares this name.
    /// </summary>
    public class SocketException : System.Exception
    {
        public SocketException(string message)
            : base(message)
        {
        }
    }
}
