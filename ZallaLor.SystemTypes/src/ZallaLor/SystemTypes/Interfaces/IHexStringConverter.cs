namespace ZallaLor.SystemTypes.Interfaces
{
    /// <summary>
    /// Represents the IHexStringConverter interface.
    /// </summary>
    public interface IHexStringConverter
    {
        /// <summary>
        /// Represents the ToString method.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Returns the string representation of value of a hexadecimal.</returns>
        string ToString(string value);

        /// <summary>
        /// Represents the ToByteArray method.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Returns the byte array of a value.</returns>
        byte[] ToByteArray(string value);
    }
}
