using System;
using System.Linq;

namespace ZallaLor.Client.UserControls
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// The messages of the exception and its inner exceptions, outermost first, one per line: the text shown to the user.
        /// </summary>
        public static string ProcessException(this Exception exception)
        {
            return string.Join(Environment.NewLine, Chain(exception).Select(e => e.Message));
        }

        /// <summary>
        /// Type, message and stack trace of the exception and its inner exceptions: the text written to the log.
        /// </summary>
        public static string GetFullExceptionDetails(this Exception exception)
        {
            return exception?.ToString() ?? string.Empty;
        }

        /// <summary>
        /// The exception as shown in a message box (its messages, as ProcessException gives them).
        /// </summary>
        public static string Format(this Exception exception)
        {
            return exception.ProcessException();
        }

        private static System.Collections.Generic.IEnumerable<Exception> Chain(Exception exception)
        {
            for (var e = exception; e != null; e = e.InnerException)
            {
                yield return e;
            }
        }
    }
}
