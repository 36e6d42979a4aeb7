namespace ZallaLor.Common.Exceptions
{
    /// <summary>
    /// IO buffer size exception
    /// </summary>
    public class IoBufferSizeException : ClientSessionException
    {
        private readonly int capacity;

        private readonly int size;

        /// <summary>
        /// Initializes a new instance of the <see cref="IoBufferSizeException"/> class.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <param name="capacity">The capacity.</param>
        public IoBufferSizeException(int size, int capacity)
            : base(string.Format("IO Buffer: {0} > {1}", size, capacity))
        {
            this.size = size;
            this.capacity = capacity;
        }

        /// <summary>
        /// Gets the capacity.
        /// </summary>
        /// <value>
        /// The capacity.
        /// </value>
        public int Capacity
        {
            get { return this.capacity; }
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
