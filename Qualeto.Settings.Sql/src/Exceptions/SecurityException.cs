using Qualeto.CSCommon.Types.Exceptions;

namespace Qualeto.Settings.Sql.Exceptions
{
    /// <summary>
    /// Derived from MessageException. Defines an exception related to security methods and algorithms.
    /// </summary>
    public class SecurityException : MessageException
    {
        public SecurityException(string message) : base(message)
        {
            SetMessage(message);
        }
    }
}
