namespace Qualeto.Connector
{
    public static class StringExtensions
    {
        /// <summary>
        /// Returns true when the string is null, empty or only white space.
        /// </summary>
        public static bool IsBlank(this string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
