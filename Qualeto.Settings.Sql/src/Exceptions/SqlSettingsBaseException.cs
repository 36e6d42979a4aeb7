using Qualeto.CSCommon.Types.Exceptions;

namespace Qualeto.Settings.Sql.Exceptions
{
    /// <summary>
    /// Qualeto.Settings.Sql implementation of the connections base exception. Used as a base for custom exceptions.
    /// </summary>
    public class SqlSettingsBaseException : MessageException
    {
    }
}
