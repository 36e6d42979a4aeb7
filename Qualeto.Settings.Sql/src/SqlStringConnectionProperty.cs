using System;
using Qualeto.Settings.Interfaces;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Connection property defining a string property in the sql database.
    /// </summary>
    public sealed class SqlStringConnectionProperty : SqlConnectionProperty, IConnectionProperty<String>
    {
        /// <summary>
        /// Default constructor. To make the object serializable.
        /// </summary>
        public SqlStringConnectionProperty()
        {
        }

        /// <summary>
        /// The constructor initializes an object.
        /// </summary>
        /// <param name="connection">Parent connection.</param>
        /// <param name="propertyId">Specifies a unique identifier of the property in the database.</param>
        /// <param name="value">Value of the propetry created.</param>
        public SqlStringConnectionProperty(IConnectorConnection connection, Guid propertyId, String value)
            : base(connection, propertyId, PropertyType.String)
        {
            // Set a value now
            Value = GetSecrets(connection.ConnectorId, propertyId).ProtectData(ConnectionId, value);
        }
        
        /// <summary>
        /// Gets the property's value.
        /// </summary>
        /// <param name="connectorId">Unique identifier of the parent connection.</param>
        /// <param name="propertyId">Unique identifier of the property in the database.</param>
        /// <returns></returns>
        public String GetValue(Guid connectorId, Guid propertyId)
        {
            return GetSecrets(connectorId, propertyId).UnProtectData(ConnectionId, Value).ToUnsecureString();
        }
    }
}
