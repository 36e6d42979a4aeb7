using System;
using Qualeto.Settings.Interfaces;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Connection property defining an integer property in the sql database.
    /// </summary>
    public sealed class SqlIntegerConnectionProperty : SqlConnectionProperty, IConnectionProperty<int?>
    {
        /// <summary>
        /// Default constructor. To make the object serializable.
        /// </summary>
        public SqlIntegerConnectionProperty()
        {
        }

        /// <summary>
        /// The constructor initializes an object.
        /// </summary>
        /// <param name="connection">Parent connection.</param>
        /// <param name="propertyId">Specifies a unique identifier of the property in the database.</param>
        /// <param name="value">Value of the propetry created.</param>
        public SqlIntegerConnectionProperty(IConnectorConnection connection, Guid propertyId, int? value)
            : base(connection, propertyId, PropertyType.Integer)
        {
            // Set a value now
            Value = !value.HasValue ? null : GetSecrets(connection.ConnectorId, propertyId).ProtectData(ConnectionId, BitConverter.GetBytes(value.Value));
        }
        
        /// <summary>
        /// Gets the property's value.
        /// </summary>
        /// <param name="connectorId">Unique identifier of the parent connection.</param>
        /// <param name="propertyId">Unique identifier of the property in the database.</param>
        /// <returns></returns>
        public int? GetValue(Guid connectorId, Guid propertyId)
        {
            return (Value == null) ? null : (int?) BitConverter.ToInt32(GetSecrets(connectorId, propertyId).UnProtectData(ConnectionId, Value), 0);
        }
    }
}
