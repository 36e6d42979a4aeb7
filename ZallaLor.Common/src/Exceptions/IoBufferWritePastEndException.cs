namespace ZallaLor.Common.Exceptions
{
    /// <summary>
    /// IO buffer write past end exception
    /// </summary>
    public class IoBufferWritePastEndException : ClientSessionException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IoBufferWritePastEndException"/> class.
        /// </summary>
        public IoBufferWritePastEndException()
            : base("IO Buffer write past end")
        {
        }
    }
}
