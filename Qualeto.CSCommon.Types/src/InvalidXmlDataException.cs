using Qualeto.Types;

namespace Qualeto.CSCommon.Types
{
    /// <summary>
    ///  Is thrown if a xml object has invalid data.
    /// </summary>
    public class InvalidXmlDataException : Exceptions.XmlBaseException
    {
        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="message">Error message.</param>
        public InvalidXmlDataException(string message) :
        base(message)
        {
	    }
    }
}
