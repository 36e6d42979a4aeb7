namespace Qualeto.CSCommon.Types.Exceptions
{
    /// <summary>
    /// Base exceptions for XML handling
    /// </summary>
    public class XmlBaseException : MessageException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public XmlBaseException() : base()
        {
        }
    }
}
