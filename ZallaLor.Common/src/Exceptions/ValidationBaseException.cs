namespace ZallaLor.Common.Exceptions
{
    using System.Xml.Linq;

    /// <summary>
    /// More specific exception about the error.
    /// </summary>
    public class ValidationBaseException : MessageException
    {
        private readonly XElement root;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationBaseException"/> class.
        /// </summary>
        /// <param name="root">The root.</param>
        public ValidationBaseException(XElement root)
        {
            this.root = root;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationBaseException" /> class.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="message">The message that describes the error.</param>
        public ValidationBaseException(XElement root, string message)
        {
            this.root = root;
            this.SetMessage(message);
        }

        /// <summary>
        /// Gets the root.
        /// </summary>
        /// <value>
        /// The root.
        /// </value>
        public XElement Root
        {
            get
            {
                return this.root;
            }
        }

        /// <summary>
        /// Gets the ancestry at the time of the exception.
        /// </summary>
        /// <value>
        /// Returns a path to this element composed of itself, its parents, and so on to its ancestor
        /// </value>
        public string Ancestry
        {
            get
            {
                var ancestry = this.Root.Name.LocalName;
                for (var element = this.Root.Parent; element != null; element = element.Parent)
                {
                    ancestry = $"{element.Name.LocalName}/{ancestry}";
                }

                return ancestry;
            }
        }
    }
}
