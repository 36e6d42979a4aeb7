using System.Xml.Linq;

namespace Qualeto.CSCommon.Types.Exceptions
{
    /// <summary>
    /// Exception if there is several nodes on single node path
    /// </summary>
    public class ValidationDuplicateException : ValidationNodeBaseException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="root">Root element to identify validation error</param>
        /// <param name="node">Node to identify validation error</param>
        public ValidationDuplicateException(XElement root, string node) : base(root, node)
        {
            SetMessage("Duplicate node exists " + Ancestry + "." + Node);
        }
    }
}
