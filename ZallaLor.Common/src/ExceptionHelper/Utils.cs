namespace ZallaLor.Common.ExceptionHelper
{
    using System;
    using System.Text;

    /// <summary>
    /// Helper methods for exceptions
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Expands the specified Exception into a string containing all inner Exceptions, their StackTraces, and their Messages
        /// </summary>
        /// <param name="ex">The exception</param>
        /// <returns>A string</returns>
        public static string Expand(Exception ex)
        {
            var current = ex;

            var sb = new StringBuilder();
            while (current != null)
            {
                if (!object.ReferenceEquals(current, ex))
                {
                    sb.Append("\n== InnerException ==\n");
                }

                sb.Append(current.ToText());
                current = current.InnerException;
            }

            return sb.ToString();
        }
    }
}
