/*
 * Holds regexes of characters rejected in folder paths and file titles, and normalises path
 * separators.
 */
using System.Text.RegularExpressions;

namespace Qualeto.Connector.RenmeNex.Helpers
{
    public static class IllegalUtils
    {
        public static readonly Regex IllegalCharsFolderPath = new Regex("[:*?<>|\"]");

        /// <summary>
        /// Adds both slashes to the folder-path set.
        /// </summary>
        public static readonly Regex IllegalCharsFileTitle = new Regex("[:*?<>|\"\\\\/]");

        /// <summary>
        /// Turns every slash into a backslash and collapses runs, e.g. a//b/c becomes a\b\c.
        /// </summary>
        public static string FixForwardAndBackSlashesInString(this string folderPath)
        {
            while(folderPath.Contains("/"))
                folderPath = folderPath.Replace("/", "\\");
            while(folderPath.Contains("\\\\"))
                folderPath = folderPath.Replace("\\\\", "\\");
            return folderPath;
        }
    }
}
