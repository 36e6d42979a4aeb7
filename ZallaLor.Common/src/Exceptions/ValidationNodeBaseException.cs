namespace ZallaLor.Common.Exceptions
{
    using System.Xml.Linq;

    /// <summary>
    /// Validation node base exception
    /// </summary>
    public class ValidationNodeBaseException : ValidationBaseException
    {
        private readonly string node;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationNodeBaseException"/> class.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="node">The node.</param>
        // ncrunch: no coverage start
        public ValidationNodeBaseException(XElement root, string node)
            : base(root)
        {
            this.node = node;
        }
        // ncrunch: no coverage end

        /// <summary>
        /// Gets the node.
        /// </summary>
        /// <value>
        /// The node.
        /// </value>
        public string Node
        {
            get
            {
                return this.node;
            }
        }
    }
}
