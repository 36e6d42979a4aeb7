using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Qualeto.Connector;
using Qualeto.Connector.FileRepository.Connector.Properties;
using Qualeto.Connectors.Properties;
using Qualeto.Settings;

namespace Qualeto.Connectors
{
    public class ConnectorsContainer : IConnectorsContainer
    {
        #region ConnectionServices
        /// <summary>
        /// The var _connection services.
        /// </summary>
        private static ConnectionServices _connectionServices;


        /// <summary>
        /// Gets or sets the connection services.
        /// </summary>
        /// <value>The connection services.</value>
        public static ConnectionServices ConnectionServices
        {
            get => _connectionServices;
            private set => _connectionServices = value;
        }

        #endregion ConnectionServices

        #region Connectors
        /// <summary>
        /// The var _connectors.
        /// </summary>
        private readonly Dictionary<string, QualetoConnectorWrapper> _connectors;

        /// <summary>
        /// Gets the connectors.
        /// </summary>
        /// <value>The connectors.</value>
        public Dictionary<string, QualetoConnectorWrapper> Connectors => _connectors;

        #endregion Connectors

        #region LogMessageEvent
        /// <summary>
        /// The var _log message event
        /// </summary>
        private LogMessageEventHandler _logMessageEvent;

        /// <summary>
        /// Event LogMessageEvent
        /// </summary>
        public event LogMessageEventHandler LogMessageEvent
        {
            add
            {
                var oldHandler = _logMessageEvent;
                LogMessageEventHandler newHandler;
                do
                {
                    newHandler = oldHandler;
                    newHandler += value;
                    oldHandler = Interlocked.CompareExchange(ref _logMessageEvent, newHandler, oldHandler);
                } while (oldHandler != newHandler);
            }
            remove
            {
                var oldHandler = _logMessageEvent;
                LogMessageEventHandler newHandler;
                do
                {
                    newHandler = oldHandler;
                    newHandler -= value;
                    oldHandler = Interlocked.CompareExchange(ref _logMessageEvent, newHandler, oldHandler);

                } while (oldHandler != newHandler);
            }
        }

        /// <summary>
        /// Does the on message.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="LogMessageEventArgs" /> instance containing the event data.</param>
        private void DoOnMessage(object sender, LogMessageEventArgs args)
        {
            _logMessageEvent?.Invoke(sender, args);
        }

        /// <summary>
        /// Handles the log messages of the connectors.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="LogMessageEventArgs" /> instance containing the event data.</param>
        private void OnLogMessageEventHandler(object sender, LogMessageEventArgs args)
        {
            DoOnMessage(sender, args);
        }

        #endregion LogMessageEvent

        #region ConnectorsContainer

        /// <summary>
        /// The var mef connectors.
        /// </summary>
        [ImportMany]
        private readonly IList<Lazy<IQualetoConnector, IQualetoConnectorMetadata>> _mefConnectors =
            new List<Lazy<IQualetoConnector, IQualetoConnectorMetadata>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectorsContainer" /> class.
        /// </summary>
        public ConnectorsContainer()
        {
            ConnectionServices = new ConnectionServices();


            _connectors = new Dictionary<string, QualetoConnectorWrapper>();
        }

        /// <summary>
        /// Checks the SDK version of the connector.
        /// </summary>
        /// <param name="connectorSdkVersion">The connector SDK version.</param>
        /// <returns><c>true</c> if the version is supported; otherwise, <c>false</c>.</returns>
        private static bool CheckConnectorSdkVersion(string connectorSdkVersion)
        {
            double version;
            if (!double.TryParse(connectorSdkVersion, NumberStyles.Float, CultureInfo.InvariantCulture, out version))
                return false;

            return version == 2.0;
        }

        /// <summary>
        /// Throws the reflection type load exception.
        /// </summary>
        /// <param name="ex">The <see cref="ReflectionTypeLoadException"/> instance containing the event data.</param>
        /// <exception cref="ConnectorsContainerException"></exception>
        private static Exception ThrowReflectionTypeLoadException(ReflectionTypeLoadException ex)
        {
            var sb = new StringBuilder();

            sb.AppendLine(ex.Message);

            foreach (var ex2 in ex.LoaderExceptions)
                sb.AppendLine(ex2.Message);
            throw new ConnectorsContainerException(sb.ToString());
        }

        /// <summary>
        /// Загружает коннекторы
        /// </summary>
        /// <param name="connectorPath">The connector path.</param>
        /// <param name="locale">The locale.</param>
        /// <exception cref="Qualeto.Connectors.ConnectorsContainerException"></exception>
        /// <inheritdoc />
        public void LoadConnectors(string connectorPath, string locale)
        {
            LoadDotNetConnectors(connectorPath, locale);
        }

        /// <summary>
        /// Loads the dot net conectors.
        /// </summary>
        /// <param name="connectorPath">The connector path.</param>
        /// <param name="locale">The locale.</param>
        public void LoadDotNetConnectors(string connectorPath, string locale)
        {
            try
            {
                var path = Path.GetFullPath(connectorPath);
                var currentDir = path.TrimEnd(Path.DirectorySeparatorChar);

                if (!Directory.Exists(currentDir))
                    return;

                var compositionContainer = new CompositionContainer(new DirectoryCatalog(currentDir), true);

                CompositionContainer container = compositionContainer;
                // The connection services read the connector settings database, which is opened before the connectors get them.
                Qualeto.Settings.Sql.ConnectorsHelper.Initialize(false);
                container.ComposeExportedValue<IConnectionServices>(FileRepositoryResources.ConnectionContainer, ConnectionServices);


                container.ComposeParts(this);

                _connectors.Clear();

                foreach (var connector in _mefConnectors.Where(connector => CheckConnectorSdkVersion(connector.Metadata.ApiVersion)))
                {
                    connector.Value.SetLocale(locale);
                    var lic = new QualetoResource(connector.Value.GetType().Assembly,
                        connector.Value.Language, connector.Value.Country);
                    QualetoConnectorWrapper connectorWrapper =
                        new QualetoConnectorWrapper(connector.Metadata.Guid, connector.Value, lic);
                    connector.Value.LogMessageEvent += OnLogMessageEventHandler;


                    if (!_connectors.ContainsKey(connector.Metadata.Guid))
                        _connectors.Add(connector.Metadata.Guid, connectorWrapper);
                }
            }
            catch (ReflectionTypeLoadException ex)
            {
                throw ThrowReflectionTypeLoadException(ex);
            }
        }

        /// <summary>
        /// Gets the connector.
        /// </summary>
        /// <param name="connectorGuid">The connector GUID.</param>
        /// <returns>Qualeto.Connector.IQualetoConnector.</returns>
        /// <exception cref="ConnectorsContainerException"></exception>
        /// <inheritdoc />
        public IQualetoConnector GetConnector(string connectorGuid)
        {
            if (_connectors.Count == 0)
            {
                var path = Directory.GetCurrentDirectory();
                LoadConnectors(Path.Combine(path, ""), "");
            }

            if (!_connectors.ContainsKey(connectorGuid))
                throw new ConnectorsContainerException(Resources.ConnectionIdIsInvalid + connectorGuid);

            return _connectors[connectorGuid].Connector;
        }

        /// <summary>
        /// Gets the io connector.
        /// </summary>
        /// <param name="connectorGuid">The connector GUID.</param>
        /// <returns>IQualetoImportExportConnector.</returns>
        /// <exception cref="ConnectorsContainerException"></exception>
        /// <inheritdoc />
        public IQualetoImportExportConnector GetIoConnector(string connectorGuid)
        {
            if (!_connectors.ContainsKey(connectorGuid))
                throw new ConnectorsContainerException(Resources.ConnectionIdIsInvalid + connectorGuid);

            return _connectors[connectorGuid].Connector as IQualetoImportExportConnector;
        }

        /// <summary>
        /// Gets the connector wrapper.
        /// </summary>
        /// <param name="connectorGuid">The connector GUID.</param>
        /// <returns>QualetoConnectorWrapper.</returns>
        /// <inheritdoc />
        public QualetoConnectorWrapper GetWrapper(string connectorGuid)
        {
            if (!_connectors.ContainsKey(connectorGuid))
                return null;

            return _connectors[connectorGuid];
        }
        #endregion ConnectorsContainer

        #region Qualeto.Connectors.IConnectorsContainer Members

        #region Instances
        /// <summary>
        /// Adds a new instance.
        /// </summary>
        /// <param name="connectorGuid">The connector GUID.</param>
        /// <param name="instance">The instance.</param>
        /// <inheritdoc />
        public void InstanceAdded(string connectorGuid, int instance)
        {
            try
            {
                GetConnector(connectorGuid).InstanceAdded(instance);
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(ex.Message, ex);
            }
        }

        #endregion Instances

        #region Misc

        /// <summary>
        /// Determines whether [any connectors] [the specified connectors].
        /// </summary>
        /// <param name="connectors">The connectors.</param>
        /// <returns><c>true</c> if [any connectors] [the specified connectors]; otherwise, <c>false</c>.</returns>
        /// <inheritdoc />
        public static bool AnyConnectors(IConnectors connectors)
        {
            return connectors.Connectors != null && connectors.Connectors.Any();
        }

        /// <summary>
        /// Sets the locale.
        /// </summary>
        /// <param name="locale">The locale.</param>
        /// <exception cref="ConnectorsContainerException"></exception>
        /// <inheritdoc />
        public void SetLocale(string locale)
        {
            try
            {
                foreach (var connector in _mefConnectors)
                {
                    connector.Value.SetLocale(locale);
                }
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Gets the version.
        /// </summary>
        /// <param name="connectorGuid">The connector GUID.</param>
        /// <returns>System.String.</returns>
        /// <exception cref="ConnectorsContainerException"></exception>
        /// <inheritdoc />
        public string GetVersion(string connectorGuid)
        {
            try
            {
                return GetConnector(connectorGuid).Version;
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <param name="connectorGuid">The connector GUID.</param>
        /// <returns>System.String.</returns>
        /// <exception cref="ConnectorsContainerException"></exception>
        /// <inheritdoc />
        public string GetDescription(string connectorGuid)
        {
            try
            {
                return GetConnector(connectorGuid).Description;
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Gets the description of connector setting.
        /// </summary>
        /// <param name="connectorGuid">The connector GUID.</param>
        /// <param name="settings">The settings.</param>
        /// <returns>System.String.Description of connector settings</returns>
        /// <exception cref="ConnectorsContainerException"></exception>
        /// <inheritdoc />
        public string GetSettingsDescription(string connectorGuid, string settings)
        {
            try
            {
                var connector = GetConnector(connectorGuid);
                if (!string.IsNullOrEmpty(settings))
                    connector.Settings = settings;
                return connector.SettingsDescription;
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Gets the settings.
        /// </summary>
        /// <param name="connectorGuid">The connector GUID.</param>
        /// <returns>System.String.</returns>
        /// <exception cref="ConnectorsContainerException"></exception>
        /// <inheritdoc />
        public string GetSettings(string connectorGuid)
        {
            try
            {
                return GetConnector(connectorGuid).Settings;
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Setups the connector.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="ConnectorsContainerException"></exception>
        /// <inheritdoc />
        public void SetupConnector(IConnector connector)
        {
            if (connector == null)
                throw new ArgumentNullException("Коннектор не найден.");

            try
            {
                ConnectionServices.SyncTimeWithDatabase(true);
                var qualetoConnector = GetConnector(connector.Guid);
                qualetoConnector.Settings = connector.Settings;
                qualetoConnector.Setup();
                connector.Settings = qualetoConnector.Settings;
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(ex.Message, ex);
            }
        }
        private BitmapSource GetDefaultIcon(bool disabled)
        {
            return ConnectionServices.LoadBitmapFromStream(GetType().Assembly.GetManifestResourceStream(
            disabled?"Qualeto.Connectors.Resources.Default_disabled.ico" : "Qualeto.Connectors.Resources.Default.ico"), false);
        }

        /// <summary>
        /// Gets connector icon.
        /// </summary>
        /// <param name="connectorGuid">The connector GUID.</param>
        /// <param name="disabled">Whether the disabled icon is requested.</param>
        /// <returns>BitmapSource.</returns>
        /// <exception cref="ConnectorsContainerException"></exception>
        /// <inheritdoc />
        public BitmapSource GetIcon(string connectorGuid, bool disabled)
        {
            try
            {
                var wrapper = GetWrapper(connectorGuid);
                BitmapSource icon = disabled? wrapper.Resource.DisabledIcon: wrapper.Resource.ActiveIcon;
                if (icon == null)
                    icon = GetDefaultIcon(disabled);
                return icon;
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(ex.Message, ex);
            }
        }
        #endregion Misc

        #region Upload
        /// <summary>
        /// Executes the connectors.
        /// </summary>
        /// <param name="connectors">The connectors.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="metadataFileName">Name of the metadata file.</param>
        /// <exception cref="System.Exception"></exception>
        private void ExecuteConnectors(IConnectors connectors, string fileName, string metadataFileName)
        {
            for (var i = 0; i < connectors.Connectors.Count(); i++)
            {
                var connector = connectors.Connectors[i];
                try
                {
                    if (connector.Status == true)
                    {
                        Upload(connector, i, fileName, metadataFileName);
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Executes the connector.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="metadataFileName">Name of the metadata file.</param>
        /// <exception cref="System.Exception"></exception>
        private void ExecuteConnector(IConnector connector, string fileName, string metadataFileName)
        {
            Exception exception = null;

            var resultMessage = new StringBuilder();

            try
            {
                if (connector.Status == true)
                    Upload(connector, 1, fileName, metadataFileName);
            }
            catch (Exception ex)
            {
                exception = ex;
                resultMessage.AppendLine(ex.Message);
            }

            if (exception != null)
                throw exception;
        }

        #region UploadEx
        /// <summary>
        /// Executes the connector.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="file">Uploadibg file.</param>
        /// <param name="metadataFileName">Name of the metadata file.</param>
        /// <param name="dvMetadataValues">The metadatavalues.</param>
        /// <param name="name">The name.</param>
        /// <param name="folder">The folder.</param>
        /// <exception cref="System.Exception"></exception>
        private void ExecuteConnector(IConnector connector, string file, string metadataFileName, Dictionary<string, string> dvMetadataValues, string name, string folder)
        {
            Exception exception = null;

            var resultMessage = new StringBuilder();

            try
            {
                if (connector.Status == true)
                    UploadExternal(connector, 1, file, metadataFileName, dvMetadataValues, name, folder);
            }
            catch (Exception ex)
            {
                exception = ex;
                resultMessage.AppendLine(ex.Message);
            }

            if (exception != null)
                throw exception;
        }


        #endregion UploadEx
        /// <summary>
        /// Uploads the specified connectors.
        /// </summary>
        /// <param name="connectors">The connectors.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <inheritdoc />
        public void Upload(IConnectors connectors, string fileName)
        {
            string metadataFileName = null;
            try
            {
                if (connectors.StoreMetadata == true)
                    metadataFileName = Path.ChangeExtension(fileName, "xml");
                ExecuteConnectors(connectors, fileName, metadataFileName);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Uploads the specified connector.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <inheritdoc />
        public void Upload(IConnector connector, string fileName)
        {
            string metadataFileName = null;
            try
            {
                metadataFileName = Path.ChangeExtension(fileName, "xml");
                ExecuteConnector(connector, fileName, metadataFileName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Uploads the external.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="file">Uploaded file.</param>
        /// <param name="dvMetadataValues">The metadatavalues.</param>
        /// <param name="name">The name.</param>
        /// <param name="folder">The folder.</param>
        /// <inheritdoc />
        public void UploadExternal(IConnector connector, string file, Dictionary<string, string> dvMetadataValues, string name, string folder)
        {
            string metadataFileName = null;
            try
            {
                metadataFileName = Path.ChangeExtension(file, "xml");
                ExecuteConnector(connector, file, metadataFileName, dvMetadataValues, name, folder);
            }
            catch (ConnectorsContainerException ex)
            {
                throw new ConnectorsContainerException(string.Format(Resources.ConnectorError, ex.Message, Environment.NewLine));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        #endregion Upload

        #region Download
        /// <summary>
        /// Gets the types.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <returns>IEnumerable of IEnumerable.</returns>
        /// <exception cref="System.Exception"></exception>
        /// <inheritdoc />
        public object GetTypes(IConnector connector)
        {
            if (connector == null)
                throw new ArgumentNullException("Коннектор не найден.");

            try
            {
                var qualetoConnector = GetConnector(connector.Guid);
                qualetoConnector.Settings = connector.Settings;
                return qualetoConnector.GetTypes();
            }
            catch (Exception)
            {
                throw new ConnectorsContainerException(Resources.ErrorGettingTypes);
            }
        }


        /// <summary>
        /// Gets the folders.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="folder">The folder.</param>
        /// <param name="folderSource">The folder source.</param>
        /// <returns>IEnumerable of IEnumerable.</returns>
        /// <exception cref="System.Exception"></exception>
        /// <inheritdoc />
        public Task<object> GetFolders(IConnector connector, string folder, string folderSource)
        {
            if (connector == null)
                throw new ArgumentNullException("Коннектор не найден.");

            try
            {
                var qualetoConnector = GetConnector(connector.Guid);
                qualetoConnector.Settings = connector.Settings;
                return qualetoConnector.GetFolders(folder, folderSource);
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(Resources.ErrorGettingFolders + ex.Message);
            }
        }

        /// <summary>
        /// Gets subfolders.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="parentFolder">The parent folder.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>IEnumerable of IEnumerable.</returns>
        /// <exception cref="System.Exception"></exception>
        /// <inheritdoc />
        public Task GetSubFoldersExAsync(IConnector connector, object parentFolder, CancellationToken token)
        {
            if (connector == null)
                throw new ArgumentNullException("Коннектор не найден.");

            try
            {
                var qualetoConnector = GetConnector(connector.Guid);
                qualetoConnector.Settings = connector.Settings;
                return qualetoConnector.GetSubFoldersExAsync(parentFolder, token);
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(Resources.ErrorGettingFolders + ex.Message);
            }
        }
        #endregion Download


        #region Обновление данных в БД 
        /// <summary>
        /// Uploads data for the metadata from stream.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="instance">The instance identification.</param>
        /// <param name="fileName">Path of saved sported file.</param>
        /// <param name="metadataFileName">Path of saved current dv metadata file.</param>
        /// <inheritdoc />
        public void Upload(IConnector connector, int instance, string fileName, string metadataFileName)
        {
            if (connector == null)
                throw new ArgumentNullException("Коннектор не найден.");
            
            //ISP66 Упоминание файла отсутствует
            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentNullException("Упоминание файла отсутствует");

            try
            {
                ConnectionServices.SyncTimeWithDatabase(false);

                try
                {
                    var qualetoConnector = GetConnector(connector.Guid);
                    qualetoConnector.Settings = connector.Settings;
                    qualetoConnector.StartUpload(instance);
                    qualetoConnector.Upload(fileName);
                    qualetoConnector.EndUpload();


                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(ex.Message, ex);
            }
        }


        #region UploadEx
        /// <summary>
        /// Uploads data for the metadata from stream.
        /// </summary>
        /// <param name="connector">The connector.</param>
        /// <param name="instance">The instance identification.</param>
        /// <param name="file">Uploaded file.</param>
        /// <param name="metadataFileName">Path of saved current dv metadata file.</param>
        /// <param name="dvMetadataValues">The metadatavalues.</param>
        /// <param name="name">The name.</param>
        /// <param name="folder">The folder.</param>
        /// <inheritdoc />
        public void UploadExternal(IConnector connector, int instance, string file, string metadataFileName, Dictionary<string, string> dvMetadataValues, string name, string folder)
        {
            if (connector == null)
                throw new ArgumentNullException("Коннектор не найден.");

            //ISP66 Упоминание файла отсутствует
            if (string.IsNullOrWhiteSpace(file))
                throw new ArgumentNullException("Упоминание файла отсутствует");

            try
            {
                ConnectionServices.SyncTimeWithDatabase(false);

                try
                {
                    var qualetoConnector = GetConnector(connector.Guid);
                    qualetoConnector.Settings = connector.Settings;
                    qualetoConnector.StartUpload(instance);
                    qualetoConnector.UploadExternal(file, dvMetadataValues, name, folder);
                    qualetoConnector.EndUpload();


                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw new ConnectorsContainerException(ex.Message, ex);
            }
        }
        #endregion UploadEx


        #endregion Обновление данных в БД

        #region Импорт/экспорт

        /// <summary>
        /// Exports the module XML.
        /// </summary>
        /// <param name="connectorGuid">The connector GUID.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="exportTo">The directory for export.</param>
        /// <returns>A dictionary of file names for export and exported files.</returns>
        /// <exception cref="Qualeto.Connectors.ConnectorsContainerException"></exception>
        /// <exception cref="System.Exception"></exception>
        /// <inheritdoc />
        public Dictionary<string, string> Export(string connectorGuid, string settings, string exportTo)
        {
            var connector = GetIoConnector(connectorGuid);
            if (connector == null)
                return null;

            connector.Settings = settings;
            var filesToExport = connector.Export();
            if (string.IsNullOrEmpty(filesToExport))
                return null;


            var rv = new Dictionary<string, string>();
            foreach (var fileToExport in filesToExport.Split(new[] { '\n' }).Where(s => !string.IsNullOrEmpty(s)))
            {
                if (!File.Exists(fileToExport))
                    throw new ConnectorsContainerException(
                        "Неверные или не корректные данные. Невозможно обработать файл: " + fileToExport +
                        " Компонент: " + connector.Description + ".");

                var exportTempFilePath = Path.Combine(exportTo, Guid.NewGuid() + Path.GetFileName(fileToExport));

                File.Copy(fileToExport, exportTempFilePath);

                rv.Add(fileToExport, exportTempFilePath);
            }

            return rv;
        }

        /// <summary>
        /// Imports the module XML.
        /// </summary>
        /// <param name="connectorGuid">The connector GUID.</param>
        /// <param name="order">The order.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="importTo">The import to directory.</param>
        /// <param name="filesToImport">The files to import.</param>
        /// <returns>settings.</returns>
        /// <exception cref="ConnectorsContainerException"></exception>
        /// <inheritdoc />
        public string Import(string connectorGuid, int order, string settings, string importTo,
            Dictionary<string, string> filesToImport)
        {
            var connector = GetIoConnector(connectorGuid);
            if (filesToImport.Count == 0 || connector == null)
                return "";


            var files = filesToImport.Aggregate("",
                (current, pair) => current + (pair.Key + "" + pair.Value + "")).TrimEnd(new[] { '\n' });

            connector.Settings = settings;
            connector.Import(order, files, importTo);
            return connector.Settings;
        }

        /// <summary>
        /// Logs the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <inheritdoc />
        public void Log(string message)
        {
            DoOnMessage(this, new LogMessageEventArgs(LogType.Info, message));
        }

        #endregion Импорт/экспорт

        #endregion Qualeto.Connectors.IConnectorsContainer Members

        #region Delegates

        /// <summary>
        /// logMessageEventHandler
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="LogMessageEventArgs" /> instance containing the event data.</param>
        public delegate void LogMessageEventHandler(object sender, LogMessageEventArgs args);
        #endregion Delegates
    }
}
