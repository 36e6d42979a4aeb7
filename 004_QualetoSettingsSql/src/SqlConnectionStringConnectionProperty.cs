using Qualeto.CSCommon.Types;
using Qualeto.Settings.Interfaces;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Connection-string variant of a connection property; adds no state of its own beyond the base
    /// class.
    /// </summary>
    public sealed class SqlConnectionStringConnectionProperty : SqlConnectionProperty, IConnectionProperty<ConnectionString>
    {
        #region C.tor

        public SqlConnectionStringConnectionProperty() : base()
        {
        }

        #endregion
    }
}
