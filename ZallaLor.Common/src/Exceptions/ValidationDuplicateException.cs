namespace ZallaLor.Common.Exceptions
{
    using System.Xml.Linq;

    /// <summary>
    /// Duplicate node exception
    /// </summary>
    public class ValidationDuplicateException : ValidationNodeBaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationDuplicateException"/> class.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="node">The node.</param>
        public ValidationDuplicateException(XElement root, string node)
            : base(root, node)
        {
            this.SetMessage(string.Format("Error validating XML element \"{0}\": Duplicate node \"{1}\" not allowed for this node.", this.Ancestry, this.Node));
        }
    }
}
