using System;
using Qualeto.Settings.Interfaces;
using Qualeto.Types.Connections;
using ServiceStack.Text;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Connection property defining an OAuth2 property in the sql database.
    /// </summary>
    public sealed class SqlOAuth2ConnectionProperty : SqlConnectionProperty, IConnectionProperty<OAuth2Parameters>
    {
        /// <summary>
        /// Default constructor. To make the object serializable.
        /// </summary>
        public SqlOAuth2ConnectionProperty()
        {
        }

        /// <summary>
        /// The constructor initializes an object.
        /// </summary>
        /// <param name="connection">Parent connection.</param>
        /// <param name="propertyId">Specifies a unique identifier of the property in the database.</param>
        /// <param name="value">Value of the propetry created.</param>
        public SqlOAuth2ConnectionProperty(IConnectorConnection connection, Guid propertyId, OAuth2Parameters value)
            : base(connection, propertyId, PropertyType.OAuth2)
        {
            if (value == null)
                return;

            // Set a value now
            var secretText = ConnectionUtils.UTF8().GetBytes(JsonSerializer.SerializeToString(value));
            Value = GetSecrets(connection.ConnectorId, propertyId).ProtectData(ConnectionId, secretText);
        }

        /// <summary>
        /// Gets the property's value.
        /// </summary>
        /// <param name="connectorId">Unique identifier of the parent connection.</param>
        /// <param name="propertyId">Unique identifier of the property in the database.</param>
        /// <returns></returns>
        public OAuth2Parameters GetValue(Guid connectorId, Guid propertyId)
        {
            return Value == null ? null : JsonSerializer.DeserializeFromString<OAuth2Parameters>(
                ConnectionUtils.UTF8().GetString(GetSecrets(connectorId, propertyId).UnProtectData(ConnectionId, Value)));
        }
    }
}
