/*
 * Exercises the RenmeNex repository services (Connection, FileService, FolderService,
 * MetadataService) against the local server held by RepositoryFixture. It also runs
 * RenmeNexConnector.Upload, with connection values supplied by a nested IConnectionServices.
 * SignIn builds one Connection to the fixture's content and identity ports and fetches a ticket,
 * and the services of a test then share that connection. The server is shared by every test in the
 * class, so each test works in its own folders. The last tests cover regex checks on document
 * fields and a settings XML round trip with encoded values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using Qualeto.Connector;
using Qualeto.Connector.RenmeNex;
using Qualeto.Connector.RenmeNex.Api.Classes;
using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Qualeto.Connector.RenmeNex.Models;
using Qualeto.Types;
using Qualeto.Types.Connections;
using Xunit;

namespace Qualeto.Connectors.Tests
{
    /// <summary>
    /// The repository calls RenmeNexConnector makes (its Upload, GetFolders and GetTypes run these services), against
    /// the server stand-in, and the connector's own Upload (made under Mono with WpfTypeNames).
    /// </summary>
    public class RenmeNexApiTests : IClassFixture<RepositoryFixture>
    {
        private readonly RepositoryFixture _fixture;

        public RenmeNexApiTests(RepositoryFixture fixture)
        {
            _fixture = fixture;
        }

        private Connection SignIn(string password)
        {
            // The host and both ports must match the fixture server, or GetTicket cannot reach it.
            var connection = new Connection(new ResponseParser(), new RequestWrapper(), "localhost", _fixture.Server.ContentPort, _fixture.Server.IdentityPort, 0);
            // A wrong password makes this throw, which the login test relies on.
            connection.GetTicket("alice", password, CancellationToken.None).GetAwaiter().GetResult();
            return connection;
        }

        /// <summary>
        /// FileService gets folder and metadata services built on the same connection, so they all
        /// use one ticket.
        /// </summary>
        private static FileService Files(Connection connection) =>
            new FileService(connection, new FolderService(connection, new ResponseParser()), new MetadataService(connection, new ResponseParser()), new ResponseParser());

        [Fact]
        public void An_upload_creates_the_missing_folders_and_the_document_and_overwrite_replaces_its_content()
        {
            var files = Files(SignIn("secret"));
            // Split on '\' this gives four folder segments, which the upload creates in turn
            // wherever they are missing.
            const string destination = @"User Homes\alice\Invoices\2026";
            var fields = new Dictionary<string, string> { ["dv:number"] = "INV-42" };
            var first = new byte[] { 37, 80, 68, 70, 1, 2, 3 };
            // The stored name is the title plus the scan's extension, "Invoice-1.pdf"; the node
            // type and the dv:number value come from the arguments.
            files.UploadOrUpdateFile(_fixture.Scan("scan.pdf", first), "scan.pdf", destination, "Invoice-1", FileAction.Overwrite, CancellationToken.None,
                destination.Split('\\'), "dv:invoice", fields).GetAwaiter().GetResult();

            var folder = _fixture.Server.Find("User Homes", "alice", "Invoices", "2026");
            var document = Assert.Single(folder.Children);
            Assert.Equal(new[] { "Invoice-1.pdf", "dv:invoice", "INV-42" }, new[] { document.Name, document.NodeType, (string)document.Properties["dv:number"] });
            Assert.Equal(first, document.Content);

            var second = new byte[] { 37, 80, 68, 70, 9 };
            fields["dv:number"] = "INV-43";
            // The same title with Overwrite updates the existing node in place: still one child,
            // the same object, with the new content and the new dv:number.
            files.UploadOrUpdateFile(_fixture.Scan("scan.pdf", second), "scan.pdf", destination, "Invoice-1", FileAction.Overwrite, CancellationToken.None,
                destination.Split('\\'), "dv:invoice", fields).GetAwaiter().GetResult();
            Assert.Same(document, Assert.Single(folder.Children));
            Assert.Equal(second, document.Content);
            Assert.Equal("INV-43", (string)document.Properties["dv:number"]);

            // With null segments the folder already exists, and a new title adds a second document
            // beside the first.
            files.UploadOrUpdateFile(_fixture.Scan("scan.pdf", second), "scan.pdf", destination, "Invoice-2", FileAction.Overwrite, CancellationToken.None,
                null, "dv:invoice", fields).GetAwaiter().GetResult();
            Assert.Equal(second, folder.Children.Single(c => c.Name == "Invoice-2.pdf").Content);
        }

        [Fact]
        public void A_connector_upload_with_no_configured_title_files_the_scan_under_its_own_name()
        {
            // Under Mono, this lets the connector's constructor and view-model types load.
            WpfTypeNames.Register();
            var connector = new RenmeNexConnector(new Connections(_fixture.Server));
            // No title is configured, so the upload keeps the scan's file name and files it under
            // the signed-in user's home folder, in "Untitled".
            connector.Settings = new RenmeNexConnectorSettings(null) { ConnectionId = "c-1", DestinationFolder = "Untitled", AppliedDocumentType = "dv:document" }.GetSettingsXml();

            connector.Upload(_fixture.Scan("scan-0001.pdf", new byte[] { 37, 80, 68, 70 }));

            Assert.Equal("scan-0001.pdf", Assert.Single(_fixture.Server.Find("User Homes", "alice", "Untitled").Children).Name);

            // FolderSource.Shared moves the destination from the user home tree to the "Shared"
            // root.
            connector.Settings = new RenmeNexConnectorSettings(null) { ConnectionId = "c-1", DestinationFolder = "Untitled", AppliedDocumentType = "dv:document", FolderSource = FolderSource.Shared }.GetSettingsXml();
            connector.Upload(_fixture.Scan("scan-0002.pdf", new byte[] { 37, 80, 68, 70 }));
            Assert.Equal("scan-0002.pdf", Assert.Single(_fixture.Server.Find("Shared", "Untitled").Children).Name);
        }

        /// <summary>The connection values Upload reads: the stand-in's address and ports, and alice's sign-in.</summary>
        private sealed class Connections : IConnectionServices
        {
            /// <summary>
            /// Upload reads only Server, the two ports and the credential; every other member
            /// throws NotSupportedException, so a call to any of them would fail the test.
            /// </summary>
            private readonly RenmeNexServer.Server _server;

            public Connections(RenmeNexServer.Server server) => _server = server;

            public string GetString(string connectionId, string propertyName) => propertyName == "Server" ? "localhost" : null;
            /// <summary>
            /// Example: "Identity Service Port" gives the fixture's IdentityPort, and any other
            /// name gives 0.
            /// </summary>
            public int? GetInteger(string connectionId, string propertyName) =>
                propertyName == "Content Service Port" ? _server.ContentPort : propertyName == "Identity Service Port" ? _server.IdentityPort : 0;
            public NetworkCredential GetCredential(string connectionId, string propertyName) => new NetworkCredential("alice", "secret");
            /// <summary>
            /// Nothing needs registering here, so it does nothing.
            /// </summary>
            public void RegisterCaller(IQualetoConnections component) { }
            public byte[] GetBinary(string connectionId, string propertyName) => throw new NotSupportedException();
            public bool? GetBoolean(string connectionId, string propertyName) => throw new NotSupportedException();
            public IReadOnlyDictionary<string, string> GetConnections() => throw new NotSupportedException();
            public ConnectionString GetConnectionString(string connectionId, string propertyName) => throw new NotSupportedException();
            public string GetOAuth2AccessToken(string connectionId, string propertyName, bool isCached = true) => throw new NotSupportedException();
            public bool GetOAuth2Enabled(string connectionId, string propertyName) => throw new NotSupportedException();
            public string GetPicklistKey(string connectionId, string propertyName) => throw new NotSupportedException();
            public bool SetPrivateProperty(string connectionId, string propertyName, object value) => throw new NotSupportedException();
        }

        [Fact]
        public void A_wrong_password_gives_the_login_error()
        {
            // Assert.Throws<Exception> passes only for exactly System.Exception, not for a
            // subclass.
            var ex = Assert.Throws<Exception>(() => SignIn("guess"));
            Assert.Equal("The action you requested has failed. Please try again.", ex.Message);
        }

        [Fact]
        public void Folder_and_document_type_browsing_returns_what_the_server_holds()
        {
            var connection = SignIn("secret");
            var folders = new FolderService(connection);
            // The signed-in user's root folder is named after the user.
            var root = folders.GetUserRootFolder().GetAwaiter().GetResult().NodeEntry;
            Assert.Equal("alice", root.Name);
            // A one-segment path gives the folder's id, not its name.
            Assert.Equal(root.Id, folders.FindFolderId(new[] { root.Name }).GetAwaiter().GetResult());
            // Browse and its child 2026 are created here, so the following listings have known
            // contents.
            var browse = folders.CreateFolder("Browse", root.Id, CancellationToken.None).GetAwaiter().GetResult();
            folders.CreateFolder("2026", browse.Id, CancellationToken.None).GetAwaiter().GetResult();
            Assert.Contains("Browse", folders.GetFoldersById(root.Id).GetAwaiter().GetResult().List.Entries.Select(e => e.NodeEntry.Name));
            // A sub-folder (the connector's "\Browse") is reached by walking its path from the root by id.
            var sub = folders.GetFolderById(root.Id, "Browse", CancellationToken.None).GetAwaiter().GetResult();
            Assert.Equal("2026", Assert.Single(folders.GetFoldersById(sub.Id).GetAwaiter().GetResult().List.Entries).NodeEntry.Name);

            var metadata = new MetadataService(connection);
            // With these arguments the server answers with dv:invoice alone.
            var types = metadata.GetRepositoryTypes(CancellationToken.None, "dv", "dv:document").GetAwaiter().GetResult();
            Assert.Equal("dv:invoice", Assert.Single(types).Name);
            // The one property, the mandatory dv:number, is the field the upload test fills.
            var property = Assert.Single(metadata.GetProperties("dv:invoice", CancellationToken.None).GetAwaiter().GetResult());
            Assert.True(property.Name == "dv:number" && property.IsMandatory);
        }

        [Fact]
        public void A_field_value_is_checked_against_its_regex_and_a_refused_value_sets_HasErrors()
        {
            WpfTypeNames.Register();
            // "INV-42" matches ^INV-[0-9]+$, and RequiresMatch makes a non-match an error.
            var regex = new Constraint { Type = "REGEX", Parameters = new RegexParameters { Expression = "^INV-[0-9]+$", RequiresMatch = true } };
            var field = new DocumentField { Name = "dv:number", DataType = "d:text", IsMandatory = true, Constraint = regex, Expression = "INV-42" };
            // The indexer, keyed by property name, returns null when the value passes.
            Assert.Null(field[nameof(DocumentField.Expression)]);

            // "42" lacks the "INV-" prefix, so the indexer returns a message and HasErrors turns
            // true.
            field.Expression = "42";
            Assert.NotNull(field[nameof(DocumentField.Expression)]);
            Assert.True(field.HasErrors);
        }

        [Fact]
        public void Connector_settings_saved_and_read_back_keep_their_values_and_encode_secrets()
        {
            const string salt = "0123456789abcdef", secret = "fedcba9876543210";
            var settings = new RenmeNexConnectorSettingsBase(null, salt) { Connection = "Repository", ConnectionId = "c-1" };
            // Encoded values are written into the XML, which must not contain the plain password.
            settings.SetEncoded("password", "pa55-wörd", secret);
            settings.SetEncoded("retries", 3, secret);
            var xml = settings.GetSettingsXml();
            Assert.DoesNotContain("pa55", xml);

            // Reading needs the same salt and secret; plain values such as Connection and
            // ConnectionId round-trip as they are.
            var reread = new RenmeNexConnectorSettingsBase(xml, salt);
            Assert.Equal(new[] { "Repository", "c-1" }, new[] { reread.Connection, reread.ConnectionId });
            Assert.Equal(3, reread.GetEncodedInt("retries", 0, secret));
            // A non-ASCII password survives encoding and decoding unchanged.
            Assert.Equal("pa55-wörd", reread.GetEncodedString("password", secret));
            // A key that was never stored returns the given default, 7.
            Assert.Equal(7, reread.GetEncodedInt("missing", 7, secret));
        }
    }
}
