using System;
using System.Xml.Linq;

namespace Qualeto.CSCommon.Types.Exceptions
{
    /// <summary>
    /// Base Exception to perform validations
    /// </summary>
    public class ValidationBaseException : MessageException
    {
        /// <summary>
        /// Root element to identify validation error
        /// </summary>
        public XElement Root { get; private set; }

        /// <summary>
        /// Ancestry of root
        /// </summary>
        public string Ancestry
        {
            get
            {
                var result = Root.Name.ToString();
                var parent = Root.Parent;
                while (parent != null)
                {
                    result = parent.Name.ToString() + "." + result;
                    parent = parent.Parent;
                }
                return result;
            }
        }


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="root">Root element to identify validation error</param>
        public ValidationBaseException(XElement root)
        {
            Root = root;
        }

        /// <summary>
        /// Constructor with message
        /// </summary>
        /// <param name="root">Root element to identify validation error</param>
        /// <param name="message">Exception message</param>
        public ValidationBaseException(XElement root, string message)
        {
            Root = root;
            SetMessage(message);
        }

    }
}
