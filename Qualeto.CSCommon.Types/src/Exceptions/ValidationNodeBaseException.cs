using System.Xml.Linq;

namespace Qualeto.CSCommon.Types.Exceptions
{
    /// <summary>
    /// Base Exception to perform node validation
    /// </summary>
    public class ValidationNodeBaseException : ValidationBaseException
    {
        /// <summary>
        /// Node to identify validation error
        /// </summary>
        public string Node { get; private set; }
        /// <summary>
        /// Custom exception for XML validation
        /// </summary>
        /// <param name="root">Root element XDocument</param>
        /// <param name="node">XML node</param>
        public ValidationNodeBaseException(XElement root, string node)
            : base(root)
        {
            Node = node;
        }
    }
}
