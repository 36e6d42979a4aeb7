using System;
using Qualeto.Settings.Interfaces;
using Qualeto.Types.Connections;
using ServiceStack.DataAnnotations;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// A stored connection property: one row per connection and property definition, whose value is
    /// kept protected (see <see cref="ConnectionSecrets"/>). The typed Sql*ConnectionProperty classes read it.
    /// </summary>
    [Alias("ConnectionProperties")]
    public class SqlConnectionProperty : TrackableObject, IConnectionProperty
    {
        /// <summary>
        /// Default constructor. To make the object serializable.
        /// </summary>
        public SqlConnectionProperty()
        {
        }

        /// <summary>
        /// The constructor initializes the keys of the property of the specified connection.
        /// </summary>
        public SqlConnectionProperty(IConnectorConnection connection, Guid propertyId, PropertyType type)
        {
            ConnectionId = connection.Id;
            ConnectorId = connection.ConnectorId;
            PropertyId = propertyId;
            Type = type;
            Id = ConnectionId.ToBytes(propertyId);
            ConnectionPropertyId = connection as SqlConnectorConnection;
        }

        /// <summary>
        /// The key: the connection identifier joined with the property identifier.
        /// </summary>
        [PrimaryKey]
        public byte[] Id
        {
            get { return Get<byte[]>("Id"); }
            set { Set<byte[]>(value, false, "Id"); }
        }

        /// <summary>
        /// The string identifier of the owning connection.
        /// </summary>
        [Index]
        [Required]
        public string ConnectionId
        {
            get { return Get<string>("ConnectionId"); }
            set { Set<string>(value, false, "ConnectionId"); }
        }

        public Guid ConnectorId
        {
            get { return Get<Guid>("ConnectorId"); }
            set { Set<Guid>(value, false, "ConnectorId"); }
        }

        public Guid PropertyId
        {
            get { return Get<Guid>("PropertyId"); }
            set { Set<Guid>(value, false, "PropertyId"); }
        }

        public PropertyType Type
        {
            get { return Get<PropertyType>("Type"); }
            set { Set<PropertyType>(value, false, "Type"); }
        }

        /// <summary>
        /// The protected value.
        /// </summary>
        public byte[] Value
        {
            get { return Get<byte[]>("Value"); }
            set { Set<byte[]>(value, false, "Value"); }
        }

        /// <summary>
        /// The identifier of the property definition the property is made from.
        /// </summary>
        [Ignore]
        public Guid DefinitionId => PropertyId;

        [Ignore]
        public string Name { get; set; }

        [Ignore]
        public int Ordinal { get; set; }

        /// <summary>
        /// The owning connection while the property is edited.
        /// </summary>
        [Ignore]
        public object ConnectionPropertyId { get; set; }

        /// <summary>
        /// Gets the protected value.
        /// </summary>
        public object GetValue()
        {
            return Value;
        }

        /// <summary>
        /// Sets the protected value taken from another property of the same connection and definition.
        /// </summary>
        public void SetValue(object value)
        {
            Value = (byte[]) value;
        }

        /// <summary>
        /// Gets the protection of the values of the specified connector's property.
        /// </summary>
        protected static ConnectionSecrets GetSecrets(Guid connectorId, Guid propertyId)
        {
            return new ConnectionSecrets(connectorId, propertyId);
        }
    }
}
