/*
 * Tests the SQL-backed store of connector connections, with the settings kept in a new temporary
 * folder for each test. A test connector, exported with Guid metadata, supplies four property
 * definitions. The tests add connections, set typed values through the static
 * SetConnectionProperty and save. They check the result through a new SqlConnectorConnections
 * instance or by reading SqlConnectionProperty rows directly. Further cases cover how secrets are
 * stored, validation failures on save, names that differ only in case, removal, and refusal of a
 * connector without Guid metadata.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Net;
using Qualeto.Connector.Connections;
using Qualeto.Settings.Interfaces;
using Qualeto.Settings.Sql;
using Qualeto.Settings.Sql.Exceptions;
using Qualeto.Types;
using Qualeto.Types.Connections;
using ServiceStack.OrmLite;
using Xunit;

namespace Qualeto.Settings.Sql.Tests
{
    /// <summary>A connector as the program finds it: exported with its Guid metadata and its definitions.</summary>
    [ExportMetadata("Guid", "{0F4D2B8A-5C61-4E7A-9D3B-2A8E6C1F7B90}")]
    public class TestConnector : IQualetoConnections
    {
        /// <summary>
        /// Fixed definition Guids let the rows written by one instance match the definitions seen
        /// by the next instance.
        /// </summary>
        public static readonly StringPropertyDefinition Server = new StringPropertyDefinition(
            Guid.Parse("{1A2B3C4D-0000-4000-8000-000000000001}"), "Server", "Server", "Server", PropertyScope.Global);
        public static readonly IntegerPropertyDefinition Port = new IntegerPropertyDefinition(
            Guid.Parse("{1A2B3C4D-0000-4000-8000-000000000002}"), "Port", "Port", "Port", PropertyScope.Global);
        public static readonly CredentialPropertyDefinition Credentials = new CredentialPropertyDefinition(
            Guid.Parse("{1A2B3C4D-0000-4000-8000-000000000003}"), "Credentials", "Credentials", "Credentials", PropertyScope.Global);
        public static readonly OAuth2PropertyDefinition OAuth2 = new OAuth2PropertyDefinition(
            Guid.Parse("{1A2B3C4D-0000-4000-8000-000000000004}"), "OAuth2", "OAuth2", "OAuth2");

        /// <summary>
        /// Equals the Guid in ExportMetadata. New connections are created with Id, while the store
        /// identifies the connector through that metadata.
        /// </summary>
        public static readonly Guid Id = Guid.Parse("{0F4D2B8A-5C61-4E7A-9D3B-2A8E6C1F7B90}");

        /// <summary>
        /// Builds a new array on every access, in the order Server, Port, Credentials, OAuth2.
        /// </summary>
        public IReadOnlyCollection<IPropertyDefinition> ConnectionPropertyDefinitions =>
            new IPropertyDefinition[] { Server, Port, Credentials, OAuth2 };
    }

    /// <summary>
    /// Carries no Guid metadata, so the store refuses it in ConnectorWithoutGuidMetadataIsRefused.
    /// </summary>
    public class UnmarkedConnector : IQualetoConnections
    {
        public IReadOnlyCollection<IPropertyDefinition> ConnectionPropertyDefinitions => new IPropertyDefinition[0];
    }

    public class SqlConnectorConnectionsTests : IDisposable
    {
        /// <summary>
        /// One TestConnector instance is shared by every test and every store instance.
        /// </summary>
        private static readonly IQualetoConnections[] Connectors = { new TestConnector() };
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "settings-sql-" + Guid.NewGuid().ToString("N"));

        public SqlConnectorConnectionsTests()
        {
            // SettingsFolder is static. xUnit creates a new class instance for each test, so each
            // test points it at its own folder.
            ConnectorsHelper.SettingsFolder = _folder;
        }

        public void Dispose()
        {
            // DirectoryNotFoundException is an IOException, so a folder that was never created is
            // ignored too.
            try { Directory.Delete(_folder, true); } catch (IOException) { }
        }

        /// <summary>
        /// New connections are enabled and get a default description. The result is cast because
        /// the Sql property constructors take a SqlConnectorConnection.
        /// </summary>
        private static SqlConnectorConnection Add(SqlConnectorConnections connections, string name, string description = "desc")
        {
            var connection = new SqlConnectorConnection(TestConnector.Id) { Name = name, Description = description, Status = true };
            return (SqlConnectorConnection) connections.AddConnection(connection);
        }

        /// <summary>
        /// Single throws when there is no match or more than one, so each lookup also checks that
        /// the name is unique.
        /// </summary>
        private static IConnectorConnection Find(SqlConnectorConnections connections, string name) =>
            connections.Connections.Single(c => c.Name == name);

        [Fact]
        public void SavedConnectionsAndTheirValuesAreReadBackByANewInstance()
        {
            var connections = new SqlConnectorConnections(Connectors);
            foreach (var name in new[] { "Main", "Backup" })
            {
                var connection = Add(connections, name);
                // A value set again before saving replaces the first one (the first is empty here).
                SqlConnectorConnections.SetConnectionProperty(new SqlIntegerConnectionProperty(connection, TestConnector.Port.Id, null));
                // Port gets name.Length: 4 for "Main" and 6 for "Backup", so the two connections
                // have different values to read back.
                SqlConnectorConnections.SetConnectionProperty(new SqlIntegerConnectionProperty(connection, TestConnector.Port.Id, name.Length));
                SqlConnectorConnections.SetConnectionProperty(new SqlStringConnectionProperty(connection, TestConnector.Server.Id, "srv-" + name));
                SqlConnectorConnections.SetConnectionProperty(new SqlCredentialConnectionProperty(connection, TestConnector.Credentials.Id,
                    new NetworkCredential("user-" + name, "pass-" + name, "dom")));
                SqlConnectorConnections.SetConnectionProperty(new SqlOAuth2ConnectionProperty(connection, TestConnector.OAuth2.Id,
                    new OAuth2Parameters { ClientId = "client-" + name, ClientSecret = "secret", GrantType = GrantType.ClientCredentials }));
            }
            // false keeps validation on, so an invalid connection would throw here instead of
            // being saved.
            Assert.True(connections.Save(false));

            var reloaded = new SqlConnectorConnections(Connectors);
            // After the first save, the stored version reads "1".
            Assert.Equal("1", reloaded.Version);
            foreach (var name in new[] { "Main", "Backup" })
            {
                var connection = Find(reloaded, name);
                Assert.Equal("srv-" + name, reloaded.GetConnectionPropertyValue<string>(connection, TestConnector.Server));
                Assert.Equal(name.Length, reloaded.GetConnectionPropertyValue<int?>(connection, TestConnector.Port));
                var credential = reloaded.GetConnectionPropertyValue<NetworkCredential>(connection, TestConnector.Credentials);
                // The domain survives the round trip together with the user name and password.
                Assert.Equal(new[] { "user-" + name, "pass-" + name, "dom" }, new[] { credential.UserName, credential.Password, credential.Domain });
                var oAuth2 = reloaded.GetConnectionPropertyValue<OAuth2Parameters>(connection, TestConnector.OAuth2);
                Assert.Equal("client-" + name, oAuth2.ClientId);
                Assert.Equal(GrantType.ClientCredentials, oAuth2.GrantType);
            }
        }

        [Fact]
        public void StoredSecretsAreNotInPlainText()
        {
            var connections = new SqlConnectorConnections(Connectors);
            var connection = Add(connections, "Main");
            SqlConnectorConnections.SetConnectionProperty(new SqlStringConnectionProperty(connection, TestConnector.Server.Id, "plain-server"));
            SqlConnectorConnections.SetConnectionProperty(new SqlCredentialConnectionProperty(connection, TestConnector.Credentials.Id,
                new NetworkCredential("plain-user", "plain-password")));
            connections.Save(false);

            using (var db = ConnectorsHelper.GetSettingsDb())
            {
                // Two properties were set, so two rows are expected. Decoding each value as UTF-8
                // and finding no "plain-" shows that even the server name is not stored as
                // readable text.
                var rows = db.Connection.Select<SqlConnectionProperty>(p => p.ConnectionId == connection.Id);
                Assert.Equal(2, rows.Count);
                foreach (var row in rows)
                {
                    var text = System.Text.Encoding.UTF8.GetString(row.Value);
                    Assert.DoesNotContain("plain-", text);
                }
            }
        }

        [Fact]
        public void EqualValuesOfDifferentPropertiesOfANewConnectionAreAllSaved()
        {
            var connections = new SqlConnectorConnections(Connectors);
            var connection = Add(connections, "Main");
            // Both values are left empty, so their stored bytes are equal.
            SqlConnectorConnections.SetConnectionProperty(new SqlIntegerConnectionProperty(connection, TestConnector.Port.Id, null));
            SqlConnectorConnections.SetConnectionProperty(new SqlStringConnectionProperty(connection, TestConnector.Server.Id, null));
            connections.Save(false);

            using (var db = ConnectorsHelper.GetSettingsDb())
            {
                var rows = db.Connection.Select<SqlConnectionProperty>(p => p.ConnectionId == connection.Id);
                // Both null values store identical bytes, yet each property keeps its own row,
                // keyed by PropertyId. The comparison ignores row order.
                Assert.Equal(new[] { TestConnector.Server.Id, TestConnector.Port.Id }.OrderBy(g => g),
                    rows.Select(r => r.PropertyId).OrderBy(g => g));
            }
        }

        [Fact]
        public void ChangingAValueOfASavedConnectionUpdatesItsRow()
        {
            var connections = new SqlConnectorConnections(Connectors);
            SqlConnectorConnections.SetConnectionProperty(new SqlStringConnectionProperty(Add(connections, "Main"), TestConnector.Server.Id, "old"));
            connections.Save(false);

            // The value is changed on a connection loaded from storage, with no further Save. The
            // reload below still reads "new", so the change is written at once.
            var saved = Find(new SqlConnectorConnections(Connectors), "Main");
            SqlConnectorConnections.SetConnectionProperty(new SqlStringConnectionProperty(saved, TestConnector.Server.Id, "new"));

            var reloaded = new SqlConnectorConnections(Connectors);
            Assert.Equal("new", reloaded.GetConnectionPropertyValue<string>(Find(reloaded, "Main"), TestConnector.Server));
        }

        [Fact]
        public void RemovedConnectionIsGoneAfterSaveAndReloadInMemory()
        {
            // All three instances here are created with the second constructor argument set to
            // true.
            var connections = new SqlConnectorConnections(Connectors, true);
            Add(connections, "Keep");
            Add(connections, "Drop");
            connections.Save(false);

            var loaded = new SqlConnectorConnections(Connectors, true);
            // RemoveConnection returns true for a connection the instance holds.
            Assert.True(loaded.RemoveConnection(Find(loaded, "Drop")));
            loaded.Save(false);

            Assert.Equal(new[] { "Keep" }, new SqlConnectorConnections(Connectors, true).Connections.Select(c => c.Name));
        }

        [Fact]
        public void ConnectionWithoutItsRequiredDescriptionFailsSaveWithTheErrors()
        {
            var connections = new SqlConnectorConnections(Connectors);
            Add(connections, "Main", description: null);

            // Save reports validation failures by throwing an exception that carries the errors.
            var error = Assert.Throws<SqlConnectionsValidationFailedException>(() => connections.Save(false));

            Assert.Contains(error.ValidationErrors.Errors, e => e.ErrorMessage == "Property description handle is null");
            // A fresh instance finds no connections, so nothing was written when validation
            // failed.
            Assert.Empty(new SqlConnectorConnections(Connectors).Connections);
        }

        [Fact]
        public void DuplicateNameOfAConnectorIsRefusedOnAddAndOnRename()
        {
            var connections = new SqlConnectorConnections(Connectors);
            Add(connections, "Main");
            var other = Add(connections, "Other");

            // "MAIN" clashes with "Main" because names are compared without case, and the message
            // names the clash in lower case. Renaming through the Name setter is refused the same
            // way, and the count stays at 2.
            var added = Assert.Throws<QualetoException>(() => Add(connections, "MAIN"));
            Assert.Contains("main", added.Message);
            Assert.Throws<QualetoException>(() => other.Name = "main");
            Assert.Equal(2, connections.Connections.Count);
        }

        [Fact]
        public void ConnectorWithoutGuidMetadataIsRefused()
        {
            // The constructor rejects a connector whose Guid metadata is missing, before any
            // connection is loaded.
            var error = Assert.Throws<QualetoException>(() => new SqlConnectorConnections(new IQualetoConnections[] { new UnmarkedConnector() }));
            Assert.Equal("Connector GUID is missing or invalid.", error.Message);
        }
    }
}
