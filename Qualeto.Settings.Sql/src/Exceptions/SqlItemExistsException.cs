using Qualeto.CSCommon.Types.Exceptions;

namespace Qualeto.Settings.Sql.Exceptions
{
    /// <summary>
    /// Defines an exception which is raised if an item alerady exists in the database.
    /// </summary>
    public class SqlItemExistsException : MessageException
    {
        public SqlItemExistsException(string message) : base(message)
        {
            SetMessage(message);
        }
    }
}
