namespace ZallaLor.Common.Exceptions
{
    using System;

    /// <summary>
    /// Message exception
    /// </summary>
    public class MessageException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MessageException"/> class.
        /// </summary>
        public MessageException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageException"/> class.
        /// </summary>
        /// <param name="exception">The exception.</param>
        public MessageException(Exception exception)
            : base(null, exception)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public MessageException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MessageException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="exception">Inner exception.</param>
        public MessageException(string message, Exception exception)
            : base(message, exception)
        {
        }

        /// <summary>
        /// Gets the message that describes the current exception.
        /// </summary>
        /// <value>
        /// The message that describes the current exception.
        /// </value>
        public override string Message => this.message ?? base.Message;

        private string message;

        /// <summary>
        /// Sets the message that describes the current exception.
        /// </summary>
        /// <param name="message">The message.</param>
        protected void SetMessage(string message)
        {
            this.message = message;
        }
    }
}
