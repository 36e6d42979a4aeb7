using System;
using System.Net;
using Qualeto.Settings.Interfaces;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Connection property defining a credential data.
    /// </summary>
    public sealed class SqlCredentialConnectionProperty : SqlConnectionProperty, IConnectionProperty<NetworkCredential>
    {
        /// <summary>
        /// Default constructor. To make the object serializable.
        /// </summary>
        public SqlCredentialConnectionProperty()
        {
        }

        /// <summary>
        /// The constructor initializes an object.
        /// </summary>
        /// <param name="connection">Parent connection.</param>
        /// <param name="propertyId">Specifies a unique identifier of the property in the database.</param>
        /// <param name="value">Value of the propetry created.</param>
        public SqlCredentialConnectionProperty(IConnectorConnection connection, Guid propertyId, NetworkCredential value)
            : base(connection, propertyId, PropertyType.Credential)
        {
            // Set a value now
            var secrets = GetSecrets(connection.ConnectorId, propertyId);
            Value = new[]
            {
                secrets.ProtectData(ConnectionId, value != null ? value.UserName : null),
                secrets.ProtectData(ConnectionId, value != null ? value.Password : null),
                secrets.ProtectData(ConnectionId, value != null ? value.Domain : null)
            }.Join();
        }
        
        /// <summary>
        /// Gets the property's value.
        /// </summary>
        /// <param name="connectorId">Unique identifier of the parent connection.</param>
        /// <param name="propertyId">Unique identifier of the property in the database.</param>
        /// <returns></returns>
        public NetworkCredential GetValue(Guid connectorId, Guid propertyId)
        {
            var secrets = GetSecrets(connectorId, propertyId);
            var offsets = Value.Split();
            return new NetworkCredential(secrets.UnProtectData(ConnectionId, offsets[0]).ToUnsecureString(),
                secrets.UnProtectData(ConnectionId, offsets[1]).ToUnsecureString(),
                secrets.UnProtectData(ConnectionId, offsets[2]).ToUnsecureString());
        }
    }
}
