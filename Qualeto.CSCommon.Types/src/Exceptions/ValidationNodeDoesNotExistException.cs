using System.Xml.Linq;

namespace Qualeto.CSCommon.Types.Exceptions
{
    /// <summary>
    /// Exception if node doesn't exist
    /// </summary>
    public class ValidationNodeDoesNotExistException : ValidationNodeBaseException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="root">Root element to identify validation error</param>
        /// <param name="node">Node to identify validation error</param>
        public ValidationNodeDoesNotExistException(XElement root, string node) : base(root, node)
        {
            SetMessage("Node doesn't exist " + Ancestry + "." + Node);
        }
    }
}
