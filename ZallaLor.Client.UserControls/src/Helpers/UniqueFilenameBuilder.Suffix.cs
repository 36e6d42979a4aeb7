using System;
using System.Globalization;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// A file-name suffix pattern that does not parse.
    /// </summary>
    public class UniqueSuffixSyntaxException : Exception
    {
        public UniqueSuffixSyntaxException(string pattern, Exception ex) : base(pattern, ex)
        {
        }
    }

    public static partial class UniqueFilenameBuilder
    {
        /// <summary>
        /// The name with its suffix pattern filled in for a round: "{0}" is the round number (format items as
        /// string.Format takes them, e.g. "Scan_{0:000}"); a name without a pattern stays as it is.
        /// </summary>
        private static string textAddend(string filenameSuffixPattern, uint round)
        {
            try
            {
                return string.Format(CultureInfo.InvariantCulture, filenameSuffixPattern, round);
            }
            catch (FormatException ex)
            {
                throw new UniqueSuffixSyntaxException(filenameSuffixPattern, ex);
            }
        }
    }
}
