/*
 * Tests ConnectorsContainer against a real plug-in folder. The fixture copies this test assembly
 * into a new temp Connectors folder and points ConnectorsHelper.SettingsFolder at the parent
 * folder before LoadConnectors runs. It then saves one connection for the recording connector with
 * a Server value. Every test in the class shares that one container through IClassFixture, and
 * each test's constructor empties the recording connector's call log. The tests check which
 * exports load, that SetLocale reaches the log event, the Start/Upload/End sequence, Setup
 * write-back, and that failures come back wrapped as ConnectorsContainerException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Qualeto.Connector;
using Qualeto.Settings.Sql;
using Qualeto.Types;
using Xunit;

namespace Qualeto.Connectors.Tests
{
    /// <summary>
    /// A Connectors folder holding this test assembly (its two plug-ins) loaded by the container (the settings database
    /// in the same folder), and a connection saved in the in-memory settings database for the recording connector.
    /// </summary>
    public sealed class ContainerFixture : IDisposable
    {
        /// <summary>
        /// A new GUID per fixture keeps runs from sharing a folder; Dispose deletes it with
        /// everything in it.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "connectors-" + Guid.NewGuid().ToString("N"));

        public ContainerFixture()
        {
            // Under Mono only, this hooks AssemblyResolve so the WPF types named in the
            // container's and connectors' signatures resolve to empty dynamic types.
            WpfTypeNames.Register();
            var connectors = Directory.CreateDirectory(Path.Combine(_folder, "Connectors")).FullName;
            var assembly = GetType().Assembly.Location;
            // The copy carries both exports, RecordingConnector (API 2.0) and OldApiConnector (API
            // 1.0), so the load test can see one accepted and one refused.
            File.Copy(assembly, Path.Combine(connectors, Path.GetFileName(assembly)));
            Container = new ConnectorsContainer();
            // This must be set before LoadConnectors, because the first test expects the settings
            // database file in this folder once loading is done.
            ConnectorsHelper.SettingsFolder = _folder;
            Container.LoadConnectors(connectors, "en-US");

            // The cast holds because RecordingConnector implements both IQualetoConnector and
            // IQualetoConnections.
            var recording = (IQualetoConnections)Container.GetConnector(RecordingConnector.Id);
            var connections = new SqlConnectorConnections(new[] { recording }, true);
            var connection = (SqlConnectorConnection)connections.AddConnection(
                new SqlConnectorConnection(Guid.Parse(RecordingConnector.Id)) { Name = "Main", Description = "Main", Status = true });
            // RecordingConnector.Upload reads "repo.local" back through the container's connection
            // services, so it shows up in the recorded upload line.
            SqlConnectorConnections.SetConnectionProperty(new SqlStringConnectionProperty(connection, RecordingConnector.Server.Id, "repo.local"));
            connections.Save(false);
            // Tests pass this id as the connector Settings, which RecordingConnector uses as the
            // connection id for its Server lookup.
            ConnectionId = connection.Id;
        }

        public ConnectorsContainer Container { get; }

        public string ConnectionId { get; }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }
    }

    public class ConnectorsContainerTests : IClassFixture<ContainerFixture>
    {
        private readonly ConnectorsContainer _container;
        private readonly RecordingConnector _recording;

        public ConnectorsContainerTests(ContainerFixture fixture)
        {
            _container = fixture.Container;
            // The container and its connector instance outlive each test, so the call log is
            // cleared here so every test sees only its own calls.
            _recording = (RecordingConnector)_container.GetConnector(RecordingConnector.Id);
            _recording.Calls.Clear();
            ConnectionId = fixture.ConnectionId;
        }

        private string ConnectionId { get; }

        [Fact]
        public void Connectors_of_the_current_api_are_loaded_from_the_folder_and_an_older_api_is_refused()
        {
            // Only the 2.0 export is kept; looking up the 1.0 export's id throws instead of
            // returning it.
            Assert.Equal(new[] { RecordingConnector.Id }, _container.Connectors.Keys.ToArray());
            Assert.Throws<ConnectorsContainerException>(() => _container.GetConnector(OldApiConnector.OldApiId));
            // Loading them opened the settings database their connection services read.
            Assert.True(File.Exists(Path.Combine(ConnectorsHelper.SettingsFolder, "QualetoConnections.db")));

            var messages = new List<string>();
            // RecordingConnector.SetLocale raises its LogMessageEvent with the locale as text, and
            // the container relays it, so exactly one message, "fr-FR", arrives.
            _container.LogMessageEvent += (sender, args) => messages.Add(args.LogMessage);
            _container.SetLocale("fr-FR");
            Assert.Equal(new[] { "fr-FR" }, messages);
        }

        [Fact]
        public void An_upload_runs_the_enabled_instance_with_its_settings_and_the_connection_values_saved_for_it()
        {
            _container.Upload(new TestConnector { Settings = ConnectionId }, "/scans/doc.pdf");
            // With Status false the instance is skipped, so other.pdf leaves nothing in the call
            // log.
            _container.Upload(new TestConnector { Settings = ConnectionId, Status = false }, "/scans/other.pdf");

            Assert.Equal(new[] { "start 1", "upload /scans/doc.pdf to repo.local", "end" }, _recording.Calls);
            Assert.Equal(ConnectionId, _recording.Settings);

            var configured = new TestConnector { Settings = "c-1" };
            // The container runs the connector's Setup, which appends "+setup", and writes the
            // result back to the instance: "c-1" becomes "c-1+setup".
            _container.SetupConnector(configured);
            Assert.Equal("c-1+setup", configured.Settings);
        }

        [Fact]
        public void Connector_and_lookup_failures_come_back_as_container_errors()
        {
            // RecordingConnector.UploadExternal throws InvalidOperationException("Repository
            // refused Invoice"); the container rethrows it with a "Connector error: " prefix and a
            // trailing newline.
            var ex = Assert.Throws<ConnectorsContainerException>(() =>
                _container.UploadExternal(new TestConnector(), "/scans/doc.pdf", new Dictionary<string, string>(), "Invoice", "A"));
            Assert.Equal("Connector error: Repository refused Invoice" + Environment.NewLine, ex.Message);
            // An unknown connector Guid fails the same way, whether it is passed as a single
            // IConnector or inside an IConnectors list.
            Assert.Throws<ConnectorsContainerException>(() => _container.Upload(new TestConnector { Guid = "{unknown}" }, "/scans/doc.pdf"));
            Assert.Throws<ConnectorsContainerException>(() => _container.Upload(new TestConnectors(new TestConnector { Guid = "{unknown}" }), "/scans/doc.pdf"));
            Assert.Throws<ConnectorsContainerException>(() => ConnectorsContainer.ConnectionServices.SetPrivateProperty(ConnectionId, "Server", "other"));
            // Reading from an unknown connection gives null rather than an exception.
            Assert.Null(ConnectorsContainer.ConnectionServices.GetString("no-such-connection", "Server"));
        }
    }
}
