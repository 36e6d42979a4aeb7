/*
 * Packs a connection string into the connection property's single stored value and unpacks it
 * again. The constructor protects the ODBC flag and the text as two separate blocks and joins
 * them; GetValue splits the stored value and unprotects each block with secrets obtained for the
 * same connector and property ids. The block order must match between the two.
 */
using System;
using Qualeto.CSCommon.Types;
using Qualeto.Settings.Interfaces;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Sql
{
    public sealed class SqlConnectionStringConnectionProperty : SqlConnectionProperty, IConnectionProperty<ConnectionString>
    {
        #region C.tor

        public SqlConnectionStringConnectionProperty() : base()
        {
        }

        /// <summary>
        /// Stores the ODBC flag and the text as two protected blocks.
        /// </summary>
        public SqlConnectionStringConnectionProperty(IConnectorConnection connection, Guid propertyId, ConnectionString value)
            : base(connection, propertyId, PropertyType.ConnectionString)
        {
            // A null connection string leaves Value unset, so GetValue later returns null.
            if (value == null)
                return;

            var secrets = GetSecrets(connection.ConnectorId, propertyId);
            // Block 0 holds the one byte from BitConverter for the flag, and block 1 holds the
            // text. GetValue reads them back by these positions.
            Value = new[]
            {
                secrets.ProtectData(ConnectionId, BitConverter.GetBytes(value.IsOdbc)),
                secrets.ProtectData(ConnectionId, value.Value)
            }.Join();
        }

        public ConnectionString GetValue(Guid connectorId, Guid propertyId)
        {
            if (Value == null)
                return null;

            // The connector and property ids passed here must be the ones used when the value was
            // stored, because both calls fetch their secrets from the same pair.
            var secrets = GetSecrets(connectorId, propertyId);
            var blocks = Value.Split();
            return new ConnectionString(secrets.UnProtectData(ConnectionId, blocks[1]).ToUnsecureString(),
                BitConverter.ToBoolean(secrets.UnProtectData(ConnectionId, blocks[0]), 0));
        }

        #endregion
    }
}
