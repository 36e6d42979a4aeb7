/*
 * Test plug-ins and configured instances for the container tests. RecordingConnector is a MEF
 * export that appends a line to Calls for each host call, so tests can assert both the order and
 * the arguments. It reads its Server value through the imported connection services, and it uses
 * Settings as the connection id for that lookup. OldApiConnector inherits all of that behaviour
 * and changes only the exported Guid and ApiVersion, so the container's API check can be tested.
 * TestConnector and TestConnectors are plain data holders that the tests hand to the container.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Qualeto.Connector;
using Qualeto.Connector.Connections;
using Qualeto.Types;
using Qualeto.Types.Connections;

namespace Qualeto.Connectors.Tests
{
    /// <summary>
    /// A connector plug-in of the current API that records what the host asks of it; its settings are the id of
    /// the connection it uploads to.
    /// </summary>
    [Export(typeof(IQualetoConnector)), ExportMetadata("Guid", Id), ExportMetadata("ApiVersion", "2.0")]
    public class RecordingConnector : IQualetoConnector, IQualetoConnections
    {
        /// <summary>
        /// The same id serves as the export's Guid metadata and as TestConnector's default Guid, so
        /// a default TestConnector targets this plug-in.
        /// </summary>
        public const string Id = "{5B0C3E1A-7D2F-4A60-9E8B-1C4D5F6A7B80}";
        /// <summary>
        /// Upload looks the value up by the name "Server", and the fixture saves that property
        /// under this definition's Id.
        /// </summary>
        public static readonly StringPropertyDefinition Server = new StringPropertyDefinition(
            Guid.Parse("{5B0C3E1A-0000-4000-8000-000000000001}"), "Server", "Server", "Server", PropertyScope.Global);
        private readonly IConnectionServices _services;

        /// <summary>
        /// MEF supplies the export named "ConnectionServices". Registering as caller gives the
        /// services this connector, whose ConnectionPropertyDefinitions expose Server.
        /// </summary>
        [ImportingConstructor]
        public RecordingConnector([Import("ConnectionServices")] IConnectionServices services)
        {
            _services = services;
            services.RegisterCaller(this);
        }

        /// <summary>
        /// The connector never clears this list; the test class constructor does.
        /// </summary>
        public List<string> Calls { get; } = new List<string>();

        /// <summary>
        /// A new one-element array is built on every read.
        /// </summary>
        public IReadOnlyCollection<IPropertyDefinition> ConnectionPropertyDefinitions => new IPropertyDefinition[] { Server };

        public string Settings { get; set; }

        public void StartUpload(int instance) => Calls.Add("start " + instance);

        /// <summary>
        /// Example: Settings holds the saved connection id, Server is "repo.local", and the
        /// document is "/scans/doc.pdf", which records "upload /scans/doc.pdf to repo.local".
        /// </summary>
        public void Upload(string documentName) => Calls.Add("upload " + documentName + " to " + _services.GetString(Settings, "Server"));

        public void EndUpload() => Calls.Add("end");

        /// <summary>
        /// This always throws, with the document name in the message, so the container's error
        /// wrapping can be checked.
        /// </summary>
        public void UploadExternal(string file, Dictionary<string, string> dvMetadataValues, string name, string folder) =>
            throw new InvalidOperationException("Repository refused " + name);

        public string Version => "2.0.0";
        public string Description => "Recording";
        public string SettingsDescription => "Connection " + Settings;
        public string ActiveIconName => null;
        public string DisabledIconName => null;
        public string Language => "";
        public string Country => "";
        public event LogMessageEventHandler LogMessageEvent;
        /// <summary>
        /// The null-conditional call leaves it a no-op when nobody is subscribed.
        /// </summary>
        public void SetLocale(string locale) => LogMessageEvent?.Invoke(this, new LogMessageEventArgs(LogType.Info, locale));
        /// <summary>
        /// When Settings is null, concatenation treats it as empty and yields "+setup".
        /// </summary>
        public void Setup() => Settings += "+setup";
        public void InstanceAdded(int instance) => Calls.Add("added " + instance);
        public object GetTypes() => null;
        public Task<object> GetFolders(string folder, string folderSource) => Task.FromResult<object>(null);
        public Task GetSubFoldersExAsync(object parentFolder, CancellationToken token) => Task.CompletedTask;
        public void Dispose() { }
    }

    /// <summary>
    /// The same plug-in built for the first connector API.
    /// </summary>
    [Export(typeof(IQualetoConnector)), ExportMetadata("Guid", OldApiId), ExportMetadata("ApiVersion", "1.0")]
    public class OldApiConnector : RecordingConnector
    {
        /// <summary>
        /// The id is distinct from Id, so the refused 1.0 export can be asked for on its own.
        /// </summary>
        public const string OldApiId = "{0A1B2C3D-4E5F-4061-8293-A4B5C6D7E8F9}";

        /// <summary>
        /// The base constructor also registers this instance with the services.
        /// </summary>
        [ImportingConstructor]
        public OldApiConnector([Import("ConnectionServices")] IConnectionServices services) : base(services)
        {
        }
    }

    /// <summary>
    /// A configured connector instance as the client's output settings hold it.
    /// </summary>
    public class TestConnector : IConnector
    {
        public string ConnectorVersion { get; set; }
        public bool? ContinueOnError { get; set; }
        /// <summary>
        /// The defaults, this Guid and Status true, make a bare TestConnector an enabled instance
        /// of RecordingConnector.
        /// </summary>
        public string Guid { get; set; } = RecordingConnector.Id;
        public string InstanceGuid { get; set; }
        public string InstanceName { get; set; } = "Recording";
        public bool? IsExceptionHandler { get; set; }
        public string Name { get; set; } = "Recording";
        public string Settings { get; set; }
        public bool? Status { get; set; } = true;
    }

    public class TestConnectors : IConnectors
    {
        /// <summary>
        /// The params array is wrapped read-only, and every mutating member below throws
        /// NotSupportedException.
        /// </summary>
        public TestConnectors(params IConnector[] connectors) => Connectors = Array.AsReadOnly(connectors);

        public ReadOnlyCollection<IConnector> Connectors { get; }
        public bool? StoreMetadata { get; set; }
        public XElement RootElement { get; set; }
        public IConnector AddConnector(IConnector connector) => throw new NotSupportedException();
        public void MoveConnector(int fromPosition, int toPosition) => throw new NotSupportedException();
        public bool RemoveConnector(IConnector connector) => throw new NotSupportedException();
        public void RemoveAllConnectors() => throw new NotSupportedException();
        public void SwapConnectors(int index1, int index2) => throw new NotSupportedException();
    }
}
