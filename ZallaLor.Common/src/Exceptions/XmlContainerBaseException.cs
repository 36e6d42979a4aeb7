namespace ZallaLor.Common.Exceptions
{
    /// <summary>
    /// Exceptions for Xml container validation.
    /// </summary>
    public class XmlContainerBaseException : XmlBaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XmlContainerBaseException" /> class.
        /// </summary>
        public XmlContainerBaseException()
        {
        }
    }
}
