namespace ZallaLor.Common.Exceptions
{
    /// <summary>
    /// Invalid Xml data format
    /// </summary>
    public class InvalidXmlDataException : XmlBaseException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidXmlDataException" /> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public InvalidXmlDataException(string message)
        {
            this.SetMessage(message);
        }
    }
}
