using System;
using Qualeto.Settings.Interfaces;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Connection property defining a binary property in the sql database.
    /// </summary>
    public sealed class SqlBinaryConnectionProperty : SqlConnectionProperty, IConnectionProperty<byte[]>
    {
        /// <summary>
        /// Default constructor. To make the object serializable.
        /// </summary>
        public SqlBinaryConnectionProperty()
        {
        }

        public SqlBinaryConnectionProperty(IConnectorConnection connection, Guid propertyId, byte[] value)
            : base(connection, propertyId, PropertyType.Binary)
        {
            Value = GetSecrets(connection.ConnectorId, propertyId).ProtectData(ConnectionId, value);
        }

        public byte[] GetValue(Guid connectorId, Guid propertyId)
        {
            return GetSecrets(connectorId, propertyId).UnProtectData(ConnectionId, Value);
        }
    }
}
