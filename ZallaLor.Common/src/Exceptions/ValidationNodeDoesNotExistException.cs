namespace ZallaLor.Common.Exceptions
{
    using System.Xml.Linq;

    /// <summary>
    /// If validation is assining and the current node does not exist
    /// </summary>
    public class ValidationNodeDoesNotExistException : ValidationNodeBaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ValidationNodeDoesNotExistException" /> class.
        /// </summary>
        /// <param name="root">The root.</param>
        /// <param name="node">The node.</param>
        public ValidationNodeDoesNotExistException(XElement root, string node)
            : base(root, node)
        {
            this.SetMessage(string.Format("Error validating XML element \"{0}\": Node \"{1}\" is missing.", this.Ancestry, this.Node));
        }
    }
}
