namespace ZallaLor.Common.Exceptions
{
    /// <summary>
    /// Exceptions for XML container status
    /// </summary>
    public class XmlContainerStatusBaseException : XmlContainerBaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XmlContainerStatusBaseException" /> class.
        /// </summary>
        public XmlContainerStatusBaseException()
        {
        }
    }
}
