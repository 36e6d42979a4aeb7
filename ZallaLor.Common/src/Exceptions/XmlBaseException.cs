namespace ZallaLor.Common.Exceptions
{
    /// <summary>
    /// Base exception for container XML validation.
    /// </summary>
    public class XmlBaseException : MessageException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XmlBaseException" /> class.
        /// </summary>
        public XmlBaseException()
        {
        }
    }
}
