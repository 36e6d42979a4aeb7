using System;



namespace Qualeto.CSCommon.Types
{
    /// <summary>
    ///  Is thrown if a string can not be converted to a data type.
    /// </summary>
    public class InvalidDataTypeException : Exception
    {
        /// <summary>
        ///  Expected data type
        /// </summary>
        public string ExpectedDatatype { get; private set; }

        /// <summary>
        ///  String value
        /// </summary>
        public string StringValue { get; private set; }


        /// <summary>
        ///  Constructor
        /// </summary>
        /// <param name="dataType">Data type.</param>
        /// <param name="value">Value.</param>
        public InvalidDataTypeException(string dataType, string value)
        {
            // The base constructor gets no message, so callers must read these two properties to
            // learn the target type name and the rejected text.
            ExpectedDatatype = dataType;
            StringValue = value;
	    }
    }
}
