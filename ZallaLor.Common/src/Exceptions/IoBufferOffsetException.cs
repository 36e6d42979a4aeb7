using System;

namespace ZallaLor.Common.Exceptions
{
    /// <summary>
    /// IO buffer offset exception
    /// </summary>
    public class IoBufferOffsetException : ClientSessionException
    {
        private readonly int offset;

        private readonly int size;

        /// <summary>
        /// Initializes a new instance of the <see cref="IoBufferOffsetException"/> class.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="size">The size.</param>
        public IoBufferOffsetException(int offset, int size)
            : base(string.Format("IO Buffer + {0} > IO Buffer + {1}", offset, size))
        {
            this.offset = offset;
            this.size = size;
        }

        /// <summary>
        /// Gets the offset.
        /// </summary>
        /// <value>
        /// The offset.
        /// </value>
        public int Offset
        {
            get { return this.offset; }
        }

        /// <summary>
        /// Gets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        public int Size
        {
            get { return this.size; }
        }
    }
}
