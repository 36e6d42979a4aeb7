using System;

namespace Qualeto.CSCommon.Types.Exceptions
{
    /// <summary>
    /// Exception with message
    /// </summary>
    public class MessageException : Exception
    {
        /// <summary>
        /// Message
        /// </summary>
        public override string Message => _message ?? base.Message;

        private string _message;

        /// <summary>
        /// Constructor
        /// </summary>
        public MessageException()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="exception">Inner exception</param>
        public MessageException(Exception exception) : base(null, exception)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message to show to user</param>
        public MessageException(string message) : base(message)
        {

        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message to show to user</param>
        /// <param name="exception">Inner exception</param>
        public MessageException(string message, Exception exception) : base(message, exception)
        {

        }

        /// <summary>
        /// Set Message field
        /// </summary>
        /// <param name="message"></param>
        protected void SetMessage(string message)
        {
            _message = message;
        }
    }
}
