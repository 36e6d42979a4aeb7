using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using Qualeto.Settings.Interfaces;
using Qualeto.Settings.Properties;
using Qualeto.Settings.Sql.Exceptions;
using Qualeto.Settings.Validation;
using Qualeto.Types;
using Qualeto.Types.Connections;
using ServiceStack;
using ServiceStack.OrmLite;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Provides SQL backend for the connector connections.
    /// </summary>
    public class SqlConnectorConnections : IConnectorConnections
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SqlConnectorConnections"/> class.
        /// </summary>
        /// <param name="connectors">Available connectors.</param>
        /// <param name="inMemory"><c>True</c>, to store settings to memory,
        /// <c>false</c> to store settings in the file.</param>
        public SqlConnectorConnections(IEnumerable<IQualetoConnections> connectors, bool inMemory = false)
        {
            // The settings database must be initialized before Refresh, which opens it to load the
            // version and connections.
            ConnectorsHelper.Initialize(inMemory);
            // The validator receives this instance, so it sees the live in-memory connections when
            // Save calls it.
            validator = new ConnectorConnectionsValidator(this, Localization.ConnectionPropertyCannotBeEmpty);
            Refresh(connectors);
        }

        /// <summary>
        /// Keyed by the lower-cased connection Id, so Ids differing only in case map to one entry.
        /// </summary>
        private Dictionary<string, SqlConnectorConnection> _connections;
        
        /// <summary>
        /// Lower-cased connection names per connector Id; a name must be unique only within its
        /// connector, so "Main" and "main" collide under one connector but not across two.
        /// </summary>
        private Dictionary<Guid, HashSet<string>> _connectionNames;
        
        /// <summary>
        /// Connectors keyed by the Guid read from their Guid export metadata; only
        /// connections of these connectors are reported as user connections.
        /// </summary>
        private Dictionary<Guid, IQualetoConnections> _connectors;
        
        private readonly ConnectorConnectionsValidator validator;
        
        private string version;
        
        /// <summary>
        /// Gets a validator.
        /// </summary>
        private ConnectorConnectionsValidator Validator => validator;
        
        /// <summary>
        /// Gets connector connections.
        /// </summary>
        public ReadOnlyCollection<IConnectorConnection> Connections =>
            _connections.Values.Cast<IConnectorConnection>().ToList().AsReadOnly();
        
        /// <summary>
        /// Gets a value indicating whether this instance is modified.
        /// </summary>
        /// <value><c>true</c> if this instance is modified; otherwise, <c>false</c>.</value>
        public bool IsModified => _connections.Values.Any(c => c.IsModified);

        /// <summary>
        /// Gets or sets a string that specifies current version of the connector settings.
        /// </summary>
        /// <value>The string that specifies current version of the connector settings.</value>
        public string Version
        {
            get { return version; }
            set { version = value; }
        }

        /// <summary>
        /// Adds a new connection to the specified connector.
        /// </summary>
        /// <param name="connection">A new connector connection.</param>
        /// <returns>
        /// The added connection.
        /// </returns>
        public IConnectorConnection AddConnection(IConnectorConnection connection)
        {
            if (connection == null)
            {
                return null;
            }

            // Lookups use the lower-cased Id to match the keys built in Refresh.
            var connectionId = connection.Id.ToLower();
            SqlConnectorConnection newConnection;
            
            // Check if existing
            if (_connections.TryGetValue(connectionId, out newConnection))
            {
                // Adding a connection whose Id is already present returns the stored instance, not
                // the argument, and does not check the name.
                return newConnection;
            }

            // Test name
            var name = connection.Name.ToLower();
            HashSet<string> connectorNames;
            // The name check runs before conversion, so a duplicate name throws without adding
            // anything.
            if (_connectionNames.TryGetValue(connection.ConnectorId, out connectorNames) &&
                connectorNames.Contains(name))
            {
                throw new QualetoException(string.Format(Localization.ConnectionAlreadyExists, name));
            }

            // Convert to an SQl connection
            newConnection = connection as SqlConnectorConnection ??
                            ConnectorsHelper.Initialize(connection) as SqlConnectorConnection;
            // If the connection cannot become a SqlConnectorConnection, nothing is added and null
            // is returned.
            if (newConnection == null)
            {
                return null;
            }

            // Add connection data structures
            _connections.Add(connectionId, newConnection);
            // The first connection of a connector creates its name set.
            if (connectorNames == null)
            {
                _connectionNames.Add(connection.ConnectorId, new HashSet<string> {name});
            }
            else
            {
                connectorNames.Add(name);
            }

            // Add SQL event handlers
            AddEventHandlers(newConnection);

            // Return the result
            return newConnection;
        }

        /// <summary>
        /// Gets a collection of connections for the specified component.
        /// </summary>
        /// <param name="component">An Qualeto component.</param>
        /// <returns>
        /// A collection of connections.
        /// </returns>
        public static IEnumerable<IConnectorConnection> GetComponentConnections(IQualetoConnections component)
        {
            using (var db = ConnectorsHelper.GetSettingsDb())
            {
                // The database is queried on every call, so unsaved in-memory connections are not
                // included; only rows with Status true are returned.
                return db.Connection.Select<SqlConnectorConnection>(c =>
                    c.ConnectorId == GetConnectorId(component) && c.Status == true);
            }
        }
        
        /// <summary>
        /// Gets a connection with the specified identifier.
        /// </summary>
        /// <param name="id">A connetion identifier.</param>
        /// <returns>A connection.</returns>
        public static IConnectorConnection GetConnection(string id)
        {
            using (var db = ConnectorsHelper.GetSettingsDb())
            {
                // The Id is compared as stored, without lower-casing, unlike the in-memory
                // dictionary lookups.
                return db.Connection.LoadSelect<SqlConnectorConnection>(c =>
                    c.Id == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Gets the connection property by the specified connection and property identifier.
        /// </summary>
        /// <param name="connectionId">A connection identifier.</param>
        /// <param name="propertyId">A property identifier.</param>
        /// <returns>A connection property.</returns>
        public static IConnectionProperty GetConnectionProperty(string connectionId, Guid propertyId)
        {
            // Null or empty Ids return null before the database is opened.
            if (string.IsNullOrEmpty(connectionId))
            {
                return null;
            }
            
            using (var db = ConnectorsHelper.GetSettingsDb())
            {
                // The property key combines the connection Id and the property definition Id.
                var id = connectionId.ToBytes(propertyId);
                var property = db.Connection.Single<SqlConnectionProperty>(p => p.Id == id);
                // The stored row is converted to the typed property class that matches its Type.
                return property == null ? null : ConvertProperty(property);
            }
        }

        /// <summary>
        /// Gets the connection property by the specified connection and property identifier.
        /// </summary>
        /// <param name="connectionId">A connection identifier.</param>
        /// <param name="propertyId">A property identifier.</param>
        /// <typeparam name="T">A property type.</typeparam>
        /// <returns>A connection property.</returns>
        public static IConnectionProperty<T> GetConnectionProperty<T>(string connectionId, Guid propertyId)
        {
            // Returns null both when the property is missing and when it is not of type T.
            return GetConnectionProperty(connectionId, propertyId) as IConnectionProperty<T>;
        }

        /// <summary>
        /// Get a property definitions associated with the specified connection.
        /// </summary>
        /// <param name="connection">A connection.</param>
        /// <returns>A collection of property definitions.</returns>
        public IEnumerable<IPropertyDefinition> GetConnectionPropertyDefinitions(IConnectorConnection connection)
        {
            if (connection == null)
            {
                return null;
            }
            
            // Returns null for an unknown connector; otherwise a lazy filter over the connector's
            // definitions.
            return _connectors.TryGetValue(connection.ConnectorId, out var connectors)
                ? connectors.ConnectionPropertyDefinitions.Where(cpd => cpd.GetTarget() == PropertyDefinitionTarget.Connection)
                : null;
        }

        /// <summary>
        /// Gets a value of property for the specified connection.
        /// </summary>
        /// <param name="connection">A connection.</param>
        /// <param name="propertyDefinition">A property defnition.</param>
        /// <typeparam name="T">A property type.</typeparam>
        /// <returns>A value of property.</returns>
        public T GetConnectionPropertyValue<T>(IConnectorConnection connection, IPropertyDefinition propertyDefinition)
        {
            // Reads the stored property, so a value set only in memory on an unsaved connection is
            // not seen here.
            var prop = GetConnectionProperty<T>(connection.Id, propertyDefinition.Id);
            return prop == null ? default(T) : prop.GetValue(connection.ConnectorId, propertyDefinition.Id);
        }

        /// <summary>
        /// Gets a unique identifier of the specified component.
        /// </summary>
        /// <param name="component">An Qualeto component.</param>
        /// <returns>A unique identifier.</returns>
        public static Guid GetConnectorId(IQualetoConnections component)
        {
            const string attributeName = "Guid";
            
            // The Id comes from an ExportMetadata attribute named "Guid" whose value must
            // parse as a Guid; a null component, missing attribute or unparsable value all throw.
            if (!Guid.TryParse(component?.GetType().CustomAttributes.FirstOrDefault(
                    ca => ca.AttributeType == typeof(ExportMetadataAttribute) &&
                          (string) ca.ConstructorArguments[0].Value == attributeName)
                ?.ConstructorArguments[1].Value as string, out var result))
            {
                throw new QualetoException(Localization.ConnectorIdParsingError);
            }

            return result;
        }

        /// <summary>
        /// Gets setup user connection names.
        /// </summary>
        /// <param name="userIds">User identifiers.</param>
        /// <returns>
        /// A user name dictionary.
        /// </returns>
        public static IDictionary<string, List<string>> GetSetupUserConnectionNames(IEnumerable<string> userIds)
        {
            if (userIds == null)
            {
                throw new ArgumentNullException(nameof(userIds));
            }
            
            using (var db = ConnectorsHelper.GetSettingsDb())
            {
                // The userIds argument is only checked for null; the query is the same as the
                // overload without arguments.
                return db.Connection.Lookup<string, string>(db.Connection.From<SqlConnectorConnection>());
            }
        }

        /// <summary>
        /// Gets setup user connection names.
        /// </summary>
        /// <returns>
        /// A user name dictionary.
        /// </returns>
        public static IDictionary<string, List<string>> GetSetupUserConnectionNames()
        {
            using (var db = ConnectorsHelper.GetSettingsDb())
            {
                return db.Connection.Lookup<string, string>(db.Connection.From<SqlConnectorConnection>());
            }
        }

        /// <summary>
        /// Gets users connections.
        /// </summary>
        /// <returns>
        /// A collection of connections.
        /// </returns>
        public IEnumerable<IConnectorConnection> GetUserConnections()
        {
            using (var db = ConnectorsHelper.GetSettingsDb())
            {
                // The filtering runs inside the using block over already-loaded rows, so the
                // returned sequence does not touch the disposed database.
                return db.Connection.LoadSelect<SqlConnectorConnection>().Where(
                    c => _connectors.Keys.Contains(c.ConnectorId));
            }
        }
        
        /// <summary>
        /// Gets a collection of connection properties belonging to specified user connection.
        /// </summary>
        /// <param name="connection">A user connection.</param>
        /// <returns>A collection of connection properties.</returns>
        /// <remarks>
        /// Connection properties in the returned collection should contain actual settings.
        /// </remarks>
        public ReadOnlyCollection<IConnectionProperty> GetUserConnectionProperties(IConnectorConnection connection)
        {
            if (connection == null)
            {
                return null;
            }

            if (!_connectors.TryGetValue(connection.ConnectorId, out var component))
            {
                return null;
            }
            
            var result = new List<IConnectionProperty>();
            
            // Initialize connection properties
            foreach (var propertyDefinition in component.ConnectionPropertyDefinitions.Where(
                cpd => cpd.GetTarget() == PropertyDefinitionTarget.Description || cpd.Type == PropertyType.OAuth2))
            {
                // A missing stored property is created from its definition, so every matching
                // definition yields one property.
                var property = GetConnectionProperty(connection.Id, propertyDefinition.Id) ??
                               PropertyHelper.FromDefinition(connection, propertyDefinition.Id, propertyDefinition.Type,
                                   propertyDefinition.IsRequired);
                if (property is IConnectionProperty<OAuth2Parameters> oath2Property)
                {
                    var oAuth2Parameters = oath2Property.GetValue(connection.ConnectorId, propertyDefinition.Id);
                    // Properties using the authorization grant are skipped and not returned.
                    if (oAuth2Parameters.GrantType == GrantType.AuthorizationCode)
                    {
                        continue;
                    }

                    // With no grant type set, the token info property replaces the OAuth2 property
                    // in the result.
                    if (oAuth2Parameters.GrantType == default(GrantType))
                    {
                        var oAuth2PropertyDefinition = (IOAuth2PropertyDefinition) propertyDefinition;
                        property = GetConnectionProperty(connection.Id, oAuth2PropertyDefinition.RefreshTokenPropertyId) ??
                                   PropertyHelper.FromDefinition(connection, oAuth2PropertyDefinition.RefreshTokenPropertyId,
                                       PropertyType.OAuth2TokenInfo, propertyDefinition.IsRequired);
                    }
                }

                // SingleOrDefault throws if the connection has more than one description with the
                // same definition Id.
                var pd = connection.PropertyDescriptions.SingleOrDefault(d => d.DefinitionId == propertyDefinition.Id);
                property.ConnectionPropertyId = connection as SqlConnectorConnection;
                // A description name stored on the connection overrides the definition name.
                property.Name = pd?.Name ?? propertyDefinition.Name;
                property.Ordinal = PropertyHelper.GetOrdinal(component, propertyDefinition);
                property.Type = PropertyHelper.GetPropertyType(propertyDefinition);
                result.Add(property);
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Gets a collection of property descriptions belonging to specified user connection.
        /// </summary>
        /// <param name="connection">A user connection.</param>
        /// <returns>A collection of property descriptions.</returns>
        public IEnumerable<IConnectionPropertyDescription> GetUserPropertyDescriptions(IConnectorConnection connection)
        {
            if (connection == null)
            {
                return null;
            }
            
            // Only connections held in this instance are used, so descriptions added below are
            // attached to the tracked object.
            if (!_connections.TryGetValue(connection.Id.ToLower(), out var connector))
            {
                return null;
            }

            if (!_connectors.TryGetValue(connector.ConnectorId, out var component))
            {
                return null;
            }

            var result = new List<IConnectionPropertyDescription>();
            
            // Initialize descriptions
            foreach (var propertyDefinition in component.ConnectionPropertyDefinitions.Where(
                cpd => cpd.GetTarget() == PropertyDefinitionTarget.Description))
            {
                // Missing descriptions are added to the connection as a side effect of this read.
                SqlConnectionPropertyDescription pd =
                    connector.PropertyDescriptions.SingleOrDefault(c => c.DefinitionId == propertyDefinition.Id) ??
                    (SqlConnectionPropertyDescription) connector.AddPropertyDescription(PropertyHelper.FromDefinition(propertyDefinition.Id, propertyDefinition.Name));
                pd.PropertyType = PropertyHelper.GetPropertyType(propertyDefinition);
                pd.DataType = propertyDefinition.Type;
                result.Add(pd);
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Refreshes settings from the connectors passed. 
        /// </summary>
        /// <param name="connectors">Available connectors.</param>
        public void Refresh(IEnumerable<IQualetoConnections> connectors)
        {
            // Refresh replaces all in-memory state, dropping unsaved additions, removals and
            // edits.
            using (var db = ConnectorsHelper.GetSettingsDb())
            {
                // Load version
                Version = db.GetDbVersion();
                
                // Load connections
                _connections = db.Connection.LoadSelect<SqlConnectorConnection>().ToDictionary(c => c.Id.ToLower(), c => c);
                // Duplicate lower-cased Ids in the database would make ToDictionary throw.
                _connectionNames = _connections.Values.GroupBy(c => c.ConnectorId).ToDictionary(g => g.Key,
                    g => g.Select(i => i.Name.ToLower()).ToHashSet());
                // Two connectors with the same ConnectorId make ToDictionary throw.
                _connectors = connectors.ToDictionary(GetConnectorId, c => c);

                // Add event handlers
                _connections.Values.Each(AddEventHandlers);
            }
        }

        /// <summary>
        /// Attemts to remove all connector connections from this object.
        /// </summary>
        public void RemoveAllConnections()
        {
            // Only memory is cleared; Save deletes the stored rows whose Ids are no longer
            // present.
            _connections.Clear();
            _connectionNames.Clear();
        }

        /// <summary>
        /// Attemts to remove the specified connector connection from this object.
        /// </summary>
        /// <param name="connection">A connector connection to be removed.</param>
        /// <returns><c>true</c>, if the connector connection has been removed, otherwise, <c>false</c>.</returns>
        public bool RemoveConnection(IConnectorConnection connection)
        {
            // Removal uses the lower-cased Id; an unknown connection returns false and leaves the
            // names unchanged.
            if (connection == null || !_connections.Remove(connection.Id.ToLower()))
            {
                return false;
            }

            if (_connectionNames.TryGetValue(connection.ConnectorId, out var connectionNames))
            {
                // The name is freed, so another connection of the connector may take it.
                connectionNames.Remove(connection.Name.ToLower());
            }
            
            return true;
        }
        
        /// <summary>
        /// Sets the connection property.
        /// </summary>
        /// <param name="property">The connection property.</param>
        /// <returns>
        /// The result of operation: <c>true</c>, if the property value has been set, otherwise, <c>false</c>.
        /// </returns>
        public static bool SetConnectionProperty(IConnectionProperty property)
        {
            using (var db = ConnectorsHelper.GetSettingsDb())
            {
                // A connection not yet saved, with id 0, keeps the property in memory until Save
                // writes it.
                if (property.ConnectionPropertyId is SqlConnectorConnection connection && 
                    connection.ConnectorConnectionId == 0)
                {
                    connection.AddProperty(property);
                    return true;
                }

                try
                {
                    var existingProperty = db.Connection.Single<SqlConnectionProperty>(p => p.Id == property.Id);
                    // A new property is saved as given, which requires it to be a
                    // SqlConnectionProperty or the cast throws.
                    if (existingProperty == null)
                    {
                        existingProperty = (SqlConnectionProperty) property;
                    }
                    else
                    {
                        existingProperty.SetValue(property.GetValue());
                        existingProperty.Type = property.Type;
                    }
                    
                    db.Connection.Save(existingProperty);
                    // Commit and rollback here assume the settings database wraps work in a
                    // transaction.
                    db.CommitTransaction();
                    return true;
                }
                catch (Exception)
                {
                    db.RollbackTransaction();
                    throw;
                }
            }
        }
        
        /// <summary>
        /// Saves connector connections.
        /// </summary>
        /// <param name="ignoreValidationErrors">Ignore validation errors.</param>
        /// <returns>
        /// The result of operation: <c>true</c>, if settings are saved, otherwise, <c>false</c>. 
        /// </returns>
        public bool Save(bool ignoreValidationErrors)
        {
            // Validation runs before the database is opened; a failure throws instead of returning
            // false.
            if (!ignoreValidationErrors && !Validator.Validate())
            {
                throw new SqlConnectionsValidationFailedException(Validator.ValidationErrors);
            }

            using (var db = ConnectorsHelper.GetSettingsDb())
            {
                try
                {
                    // Only new connections, id 0, or those with modified fields or descriptions
                    // are written.
                    var connections = _connections.Values.Where(c => c.ConnectorConnectionId == 0 || c.IsModified ||
                        c.Properties.Any(pd => pd.IsModified)).ToList();
                    db.Connection.SaveAll(connections);
                    // Properties of every connection are written, not only those of the changed
                    // connections.
                    var properties = _connections.Values.SelectMany(c => c.Properties).ToList();
                    db.Connection.SaveAll(properties);
                    // Stored connection rows whose ids are not held in memory are deleted, which
                    // is how removals reach the database.
                    var idsToDelete = db.Connection.Column<long>(db.Connection.From<SqlConnectorConnection>().Select(c =>
                        c.ConnectorConnectionId)).Except(_connections.Values.Select(c => c.ConnectorConnectionId));
                    db.DeleteByIds<SqlConnectorConnection>(idsToDelete);
                    db.CommitTransaction();
                    // In-memory state is reset only after commit, so a failed save leaves the
                    // pending changes for another try.
                    _connections.Values.Each(c => c.ResetConnectionProperties());
                    connections.Each(c => PropertyHelper.AcceptModifications(c, false));
                }
                catch (Exception)
                {
                    db.RollbackTransaction();
                    throw;
                }
            }

            return true;
        }

        /// <summary>
        /// Enumerates the connections held in memory.
        /// </summary>
        public IEnumerator<IConnectorConnection> GetEnumerator()
        {
            return Connections.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void AddEventHandlers(SqlConnectorConnection connection)
        {
            // The same handler watches both events, so renames through either path keep the name
            // sets current.
            connection.Updated += PropertyChangedHandler;
            connection.PropertyChanged += PropertyChangedHandler;
        }

        private static IConnectionProperty ConvertProperty(IConnectionProperty property)
        {
            // Types not listed throw NotSupportedException.
            switch (property.Type)
            {
                case PropertyType.Binary:
                    return property.ConvertTo<SqlBinaryConnectionProperty>();
                case PropertyType.Boolean:
                    return property.ConvertTo<SqlBooleanConnectionProperty>();
                case PropertyType.ConnectionString:
                    return property.ConvertTo<SqlConnectionStringConnectionProperty>();
                case PropertyType.Credential:
                    return property.ConvertTo<SqlCredentialConnectionProperty>();
                case PropertyType.Integer:
                    return property.ConvertTo<SqlIntegerConnectionProperty>();
                case PropertyType.OAuth2:
                case PropertyType.OAuth2TokenInfo:
                    return property.ConvertTo<SqlOAuth2ConnectionProperty>();
                case PropertyType.String:
                    return property.ConvertTo<SqlStringConnectionProperty>();
                default:
                    throw new NotSupportedException();
            }
        }

        private void PropertyChangedHandler(object sender, SqlPropertyChangedEventArgs<string> e)
        {
            if (e.PropertyName != nameof(IConnectorConnection.Name))
            {
                return;
            }
            
            // Update connection names
            if (!(sender is SqlConnectorConnection connection))
            {
                return;
            }

            // Names are compared lower-cased, so a change of case alone is accepted without
            // touching the set.
            var newName = e.NewValue.ToLower();
            var oldName = e.OldValue.ToLower();
            if (newName == oldName)
            {
                return;
            }
            if (_connectionNames.TryGetValue(connection.ConnectorId, out var connectorNames) &&
                connectorNames.Contains(newName))
            {
                // Throwing here rejects a rename to a name already used under the same connector.
                throw new QualetoException(string.Format(Localization.ConnectionAlreadyExists, newName));
            }

            // Update names
            if (connectorNames == null)
            {
                _connectionNames.Add(connection.ConnectorId, new HashSet<string> { newName });
            }
            else
            {
                // The old name is freed before the new one is recorded.
                connectorNames.Remove(oldName);
                connectorNames.Add(newName);
            }
        }
    }
}
