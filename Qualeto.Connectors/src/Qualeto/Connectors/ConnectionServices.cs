/*
 * Serves connection values to connectors from the settings database through
 * SqlConnectorConnections, with two caches: connections by id, filled on first read, and an
 * id-to-name list built from the registered callers. Each typed getter runs GetValue, then
 * GetConnection, then GetDefinition, which takes the property definition from the caller whose
 * connector id matches the connection. RegisterCaller, SetPrivateProperty and SyncTimeWithDatabase
 * empty these caches so later reads go back to the database.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Media.Imaging;
using Qualeto.Connector;
using Qualeto.Connectors.Properties;
using Qualeto.Settings.Interfaces;
using Qualeto.Settings.Sql;
using Qualeto.Types;
using Qualeto.Types.Connections;

namespace Qualeto.Connectors
{
    /// <summary>
    /// The host's connection store as the connectors see it: the connections saved in the settings database
    /// (Qualeto.Settings.Sql) for each registered connector, their values read by property name.
    /// </summary>
    public class ConnectionServices : IConnectionServices
    {
        /// <summary>
        /// Components whose connections are read, each kept once; a connection's properties can be
        /// read only when its connector matches one of them.
        /// </summary>
        private readonly List<IQualetoConnections> _callers = new List<IQualetoConnections>();
        /// <summary>
        /// Connections by id, kept until SyncTimeWithDatabase, or a private-property write for that
        /// id, removes them.
        /// </summary>
        private readonly Dictionary<string, IConnectorConnection> _connections = new Dictionary<string, IConnectorConnection>();
        /// <summary>
        /// Null means GetConnections rebuilds the list on its next call.
        /// </summary>
        private Dictionary<string, string> _connectionNames;

        /// <summary>
        /// Drops the connections read so far, so the next reads see the settings database as it is now;
        /// <paramref name="refreshConnections"/> also rereads the list of connections.
        /// </summary>
        public void SyncTimeWithDatabase(bool refreshConnections)
        {
            _connections.Clear();
            if (refreshConnections)
                _connectionNames = null;
        }

        /// <summary>
        /// Decodes an image (an icon) into a frozen bitmap; <paramref name="closeStream"/> closes the stream after.
        /// </summary>
        public static BitmapSource LoadBitmapFromStream(Stream stream, bool closeStream)
        {
            if (stream == null)
                return null;
            try
            {
                // OnLoad decodes the whole image here, so the stream may be closed afterwards;
                // Freeze lets the bitmap be used from other threads.
                var frame = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                frame.Freeze();
                return frame;
            }
            finally
            {
                // Runs even when decoding throws, so the stream is closed on failure too.
                if (closeStream)
                    stream.Dispose();
            }
        }

        public void RegisterCaller(IQualetoConnections component)
        {
            // Null and an already registered component are ignored and leave the cached list as it
            // is.
            if (component != null && !_callers.Contains(component))
            {
                _callers.Add(component);
                _connectionNames = null;
            }
        }

        public IReadOnlyDictionary<string, string> GetConnections()
        {
            // Grouping by id lists an id named by two callers once, with the name from the caller
            // registered first; for example, callers A then B both giving id x yield x with A's
            // name.
            return _connectionNames ?? (_connectionNames = _callers
                .SelectMany(SqlConnectorConnections.GetComponentConnections)
                .GroupBy(c => c.Id).ToDictionary(g => g.Key, g => g.First().Name));
        }

        public byte[] GetBinary(string connectionId, string propertyName) => GetValue<byte[]>(connectionId, propertyName);

        public bool? GetBoolean(string connectionId, string propertyName) => GetValue<bool?>(connectionId, propertyName);

        public ConnectionString GetConnectionString(string connectionId, string propertyName) => GetValue<ConnectionString>(connectionId, propertyName);

        public NetworkCredential GetCredential(string connectionId, string propertyName) => GetValue<NetworkCredential>(connectionId, propertyName);

        public int? GetInteger(string connectionId, string propertyName) => GetValue<int?>(connectionId, propertyName);

        public string GetString(string connectionId, string propertyName) => GetValue<string>(connectionId, propertyName);

        public string GetPicklistKey(string connectionId, string propertyName) => GetValue<string>(connectionId, propertyName);

        public bool GetOAuth2Enabled(string connectionId, string propertyName)
        {
            var parameters = GetValue<OAuth2Parameters>(connectionId, propertyName);
            return parameters != null && parameters.GrantType != default(GrantType);
        }

        /// <summary>
        /// The access token saved with the connection's OAuth2 property; nothing here asks a token endpoint,
        /// so a cached and an uncached read give the saved token alike.
        /// </summary>
        public string GetOAuth2AccessToken(string connectionId, string propertyName, bool isCached = true)
        {
            if (!GetOAuth2Enabled(connectionId, propertyName))
                throw new ConnectorsContainerException(Resources.OAUTH2_DISABLED);
            var token = GetValue<OAuth2Parameters>(connectionId, propertyName).AccessToken;
            if (string.IsNullOrEmpty(token))
                throw new ConnectorsContainerException(Resources.OAUTH2_ACCESS_TOKEN_NOT_FOUND);
            return token;
        }

        /// <summary>
        /// Saves the value of a connection- or user-private property, which the connector itself keeps.
        /// </summary>
        public bool SetPrivateProperty(string connectionId, string propertyName, object value)
        {
            var connection = GetConnection(connectionId);
            var definition = GetDefinition(connection, propertyName);
            // An unknown connection, or a name no registered caller defines, returns false without
            // writing.
            if (definition == null)
                return false;
            if (definition.Scope != PropertyScope.ConnectionPrivate && definition.Scope != PropertyScope.UserPrivate)
                throw new ConnectorsContainerException(string.Format(Resources.IsNotAPrivateProperty, propertyName));

            IConnectionProperty property;
            // The runtime type of value picks the stored property kind: a boxed int or bool
            // matches its case, and anything else, null included, goes through the string
            // property.
            switch (value)
            {
                case NetworkCredential credential:
                    property = new SqlCredentialConnectionProperty(connection, definition.Id, credential);
                    break;
                case int number:
                    property = new SqlIntegerConnectionProperty(connection, definition.Id, number);
                    break;
                case bool flag:
                    property = new SqlBooleanConnectionProperty(connection, definition.Id, flag);
                    break;
                case byte[] bytes:
                    property = new SqlBinaryConnectionProperty(connection, definition.Id, bytes);
                    break;
                default:
                    property = new SqlStringConnectionProperty(connection, definition.Id, value?.ToString());
                    break;
            }
            // Removing the cached connection makes the next read of this id reload it from the
            // database.
            _connections.Remove(connectionId);
            return SqlConnectorConnections.SetConnectionProperty(property);
        }

        private IConnectorConnection GetConnection(string connectionId)
        {
            // A null or empty id gives null, which GetDefinition and GetValue turn into no
            // definition and a default value.
            if (string.IsNullOrEmpty(connectionId))
                return null;
            if (!_connections.TryGetValue(connectionId, out var connection))
            {
                connection = SqlConnectorConnections.GetConnection(connectionId);
                // A missing connection is not cached, so each later call asks the database again.
                if (connection != null)
                    _connections[connectionId] = connection;
            }
            return connection;
        }

        private IPropertyDefinition GetDefinition(IConnectorConnection connection, string propertyName)
        {
            if (connection == null)
                return null;
            // The caller is matched by connector id, so a connection whose connector no registered
            // caller serves yields no definition.
            var caller = _callers.FirstOrDefault(c => SqlConnectorConnections.GetConnectorId(c) == connection.ConnectorId);
            return caller?.ConnectionPropertyDefinitions.FirstOrDefault(d => d.Name == propertyName);
        }

        private T GetValue<T>(string connectionId, string propertyName)
        {
            var connection = GetConnection(connectionId);
            var definition = GetDefinition(connection, propertyName);
            // A missing connection, caller or definition yields default(T), which is null for the
            // reference and nullable types used here.
            if (definition == null)
                return default(T);
            var property = SqlConnectorConnections.GetConnectionProperty<T>(connection.Id, definition.Id);
            // A property with no stored row also yields default(T), so an unset boolean reads as
            // null rather than false.
            return property == null ? default(T) : property.GetValue(connection.ConnectorId, definition.Id);
        }
    }
}
