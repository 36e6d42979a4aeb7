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

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">Message to show to user</param>
        public XmlBaseException(string message) : base(message)
        {
        }
    }
}
