/*
 * Flattens an exception into trimmed text with one line per non-blank message. An aggregate
 * contributes the messages of each of its inner exceptions. An API exception contributes only its
 * Summary. Any other exception contributes its Message followed by its inner chain, so the result
 * runs from outermost to innermost.
 */
using System;
using System.Text;
using Qualeto.Connector.RenmeNex.Api.Classes.Exceptions;

namespace Qualeto.Connector.RenmeNex.Helpers
{
    public static class ExceptionHelper
    {
        public static string GetExceptionMessage(this Exception ex)
        {
            StringBuilder sb = new StringBuilder();

            switch (ex)
            {
                case AggregateException aggregateException:
                {
                    foreach (var innerException in aggregateException.InnerExceptions)
                    {
                        AddLine(sb, GetExceptionMessage(innerException));
                    }

                    return sb.ToString().Trim();
                }
                // The Summary alone is used, so the inner exceptions of this type are never
                // followed.
                case RenmeNexApiException renmeNexApiException:
                    AddLine(sb, renmeNexApiException.Summary);
                    return sb.ToString().Trim();
                default:
                    AddLine(sb, ex.Message);

                    if (ex.InnerException != null)
                    {
                        AddLine(sb, GetExceptionMessage(ex.InnerException));
                    }
                    return sb.ToString().Trim();
            }

        }

        /// <summary>
        /// Blank messages are dropped and each line is trimmed, so an exception with no text yields
        /// an empty string.
        /// </summary>
        private static void AddLine(StringBuilder sb, string line)
        {
            if(string.IsNullOrWhiteSpace(line))
                return;
            sb.AppendLine(line.Trim());
        }
    }
}
