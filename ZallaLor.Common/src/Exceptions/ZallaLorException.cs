namespace ZallaLor.Common.Exceptions
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// ZallaLor base exception
    /// </summary>
    [Serializable]
    public class ZallaLorException : AggregateException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ZallaLorException"/> class.
        /// </summary>
        public ZallaLorException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZallaLorException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ZallaLorException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ZallaLorException" /> class.
        /// </summary>
        /// <param name="innerExceptions">The inner exceptions.</param>
        protected ZallaLorException(IEnumerable<Exception> innerExceptions)
            : base(innerExceptions)
        {
        }
    }
}
