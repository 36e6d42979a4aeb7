using System;
using Qualeto.Settings.Interfaces;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Connection property defining a boolean property in the sql database.
    /// </summary>
    public sealed class SqlBooleanConnectionProperty : SqlConnectionProperty, IConnectionProperty<bool?>
    {
        /// <summary>
        /// Default constructor. To make the object serializable.
        /// </summary>
        public SqlBooleanConnectionProperty()
        {
        }

        public SqlBooleanConnectionProperty(IConnectorConnection connection, Guid propertyId, bool? value)
            : base(connection, propertyId, PropertyType.Boolean)
        {
            Value = !value.HasValue ? null : GetSecrets(connection.ConnectorId, propertyId).ProtectData(ConnectionId, BitConverter.GetBytes(value.Value));
        }

        public bool? GetValue(Guid connectorId, Guid propertyId)
        {
            return (Value == null) ? null : (bool?) BitConverter.ToBoolean(GetSecrets(connectorId, propertyId).UnProtectData(ConnectionId, Value), 0);
        }
    }
}
