/*
 * Connects the host's scanning pipeline to a document repository. The host discovers the class
 * through MEF and supplies IConnectionServices, which holds the server, ports and credentials for
 * the connection id in the settings. Settings round-trips through the XML of a
 * RenmeNexConnectorSettings object, and Setup edits that object in a dialog. Upload and
 * UploadExternal work out a folder, title, document type and field values, get a ticket, check the
 * type against the repository's types, prefix the source's root folder and block until the file is
 * sent. GetTypes, LoadPropertyDefinitions, GetFolders and GetFoldersAsync fill the bound
 * collections for the setup UI, and GetSubFoldersAsync relies on the FolderService they store
 * first.
 */
using Qualeto.Connector.RenmeNex.Api.Classes;
using Qualeto.Connector.RenmeNex.Api.Classes.Models;
using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Qualeto.Connector.RenmeNex.Helpers;
using Qualeto.Connector.RenmeNex.Models;
using Qualeto.Connector.RenmeNex.Properties;
using Qualeto.Connector.RenmeNex.Views;
using ZallaLor.Client.Ui.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Qualeto.Types;
using Task = System.Threading.Tasks.Task;
using System.IO;
using Telerik.Windows.Controls;
using System.Collections.ObjectModel;

namespace Qualeto.Connector.RenmeNex
{
    /// <summary>
    /// The host finds this class through the IQualetoConnector export, and the Guid and ApiVersion
    /// metadata are read without the class being created first.
    /// </summary>
    [Export(typeof(IQualetoConnector)), ExportMetadata("Guid", "{486DFA4C-D2D0-4B7B-BF02-DA50E8792DF6}"), ExportMetadata("ApiVersion", "2.0")]
    public class RenmeNexConnector : RenmeNexConnectorConnections, IQualetoConnector
    {
        #region Fields

        /// <summary>
        /// Gives access to the stored connection settings (server, ports and credentials) by
        /// connection id. Every call that builds a Connection reads from it.
        /// </summary>
        private readonly IConnectionServices _connectionServices;
        /// <summary>
        /// Holds the document-type properties shown to the user. It is filled by
        /// LoadDocumentTypeFields and cleared each time that method gets a non-null list.
        /// </summary>
        private readonly ObservableCollection<PropertyDefinition> _fields = new ThreadSafeObservableCollection<PropertyDefinition>();
        private readonly ObservableCollection<DocumentTypeTreeItem> _documentTypes = new ThreadSafeObservableCollection<DocumentTypeTreeItem>();
        /// <summary>
        /// Created once per connector. Its token goes to every repository call made by the upload,
        /// type and sub-folder methods.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Holds the unfiltered property list of the root document type. LoadPropertyDefinitions
        /// rebuilds it, and LoadDocumentTypeFields filters it into _fields.
        /// </summary>
        private readonly ObservableCollection<PropertyDefinition> _propertyDefinitions = new ObservableCollection<PropertyDefinition>();
        /// <summary>
        /// Set only through the Settings setter. Setup's dialog receives this same object and may
        /// change it in place.
        /// </summary>
        private RenmeNexConnectorSettings _settings;
        private DocumentTypeTreeItem _selectedAppliedDocumentType;
        private DocumentTypeTreeItem _selectedRootDocumentType;
        private readonly ObservableCollection<UserFolder> _folders = new ThreadSafeObservableCollection<UserFolder>();
        private string _targetFolderPath;
        private FolderService _folderService;
        /// <summary>
        /// Holds the raw locale string. Language and Country split it on the first '-'.
        /// </summary>
        private string _locale = "";

        #endregion

        #region Constructor

        /// <summary>
        /// MEF calls this constructor and fills the argument from the export named
        /// "ConnectionServices".
        /// </summary>
        [ImportingConstructor]
        public RenmeNexConnector([Import("ConnectionServices")] IConnectionServices connectionServices) : base(connectionServices)
        {
            _connectionServices = connectionServices;
            _cancellationTokenSource = new CancellationTokenSource();
            // The assignment replaces the whole process-wide protocol set with TLS 1.2 alone. It
            // does not add TLS 1.2 to the existing set.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; // to communicate with the DV API
        }

        #endregion

        #region IQualetoConnector Implementation

        public string Version
        {
            get
            {
                // Reads the first AssemblyFileVersionAttribute of this assembly. If the attribute
                // is missing, the result is an empty string.
                Assembly ass = typeof(RenmeNexConnector).Assembly;
                object[] attribs = ass.GetCustomAttributes(typeof(AssemblyFileVersionAttribute), true);
                return attribs.Length > 0 ? ((AssemblyFileVersionAttribute)attribs[0]).Version : "";
            }
        }

        public string Description => "RenmeNex";

        /// <summary>
        /// Pads the key on the right so that the " : " separators line up across lines. For
        /// example, with maxLength 22, a 13-character key gets 9 spaces.
        /// </summary>
        private static string FormatSetting(int maxLength, string key, string value)
        {
            return key.PadRight(maxLength, ' ') + " : " + value;
        }

        /// <summary>
        /// Builds three aligned "label : value" lines for the host to show. Each label is padded to
        /// the longest of the three resource labels.
        /// </summary>
        public string SettingsDescription
        {
            get
            {
                List<string> fieldList = new List<string> { Resources.DestinationFolder, Resources.DestinationFileTitle, Resources.DocumentType };

                int maxLength = fieldList.Max(t => t.Length);

                // Re-parses the current settings XML, so the text reflects what Settings would
                // return right now.
                RenmeNexConnectorSettings setting = new RenmeNexConnectorSettings(Settings);

                var sb = new System.Text.StringBuilder();

                sb.AppendLine(FormatSetting(maxLength, fieldList[0], setting.DestinationFolder));
                sb.AppendLine(FormatSetting(maxLength, fieldList[1], setting.DestinationFileTitle));
                sb.AppendLine(FormatSetting(maxLength, fieldList[2], setting.AppliedDocumentType));

                return sb.ToString();
            }
        }

        /// <summary>
        /// Parsing a new XML value replaces _settings entirely. Any object that still holds the old
        /// settings, such as a dialog, keeps the old object.
        /// </summary>
        public string Settings
        {
            get => _settings.GetSettingsXml();
            set => _settings = new RenmeNexConnectorSettings(value);
        }

        public string ActiveIconName => "Qualeto.Connector.RenmeNex.RenmeNex.ico";

        public string DisabledIconName => "Qualeto.Connector.RenmeNex.RenmeNexDisabled.ico";

        public event LogMessageEventHandler LogMessageEvent;

        /// <summary>
        /// Nothing here needs releasing. Each upload and lookup builds its own Connection and
        /// services and drops them when it returns.
        /// </summary>
        public void Dispose()
        {
        }

        public void EndUpload()
        {
        }

        public void InstanceAdded(int instance)
        {
        }

        /// <summary>
        /// A null locale is stored as an empty string, so Language and Country never split a null
        /// value.
        /// </summary>
        public void SetLocale(string locale)
        {
            _locale = locale ?? "";
        }

        /// <summary>
        /// Takes the part before the first '-'. For example, "en-US" gives "en", "en" gives "en",
        /// and an empty locale gives an empty string.
        /// </summary>
        public string Language => _locale.Split('-')[0];

        /// <summary>
        /// Takes everything after the first '-'. For example, "en-US" gives "US", "zh-Hant-TW"
        /// gives "Hant-TW", and a locale without '-' gives an empty string.
        /// </summary>
        public string Country => _locale.Contains("-") ? _locale.Substring(_locale.IndexOf('-') + 1) : "";

        public void Setup()
        {
            // The XML is captured before the dialog runs because the dialog edits _settings
            // directly. The saved copy is the only way to undo those edits.
            string sTmp = Settings;

            SetupView connection = new SetupView(_connectionServices, _settings);

            // A cancelled or closed dialog returns false or null. In either case the saved XML is
            // parsed back into a fresh settings object, which drops the dialog's edits.
            if (connection.ShowDialog().GetValueOrDefault(false) == false) Settings = sTmp;
        }

        /// <summary>
        /// No per-batch state is kept. Upload sets up everything it needs on each call.
        /// </summary>
        public void StartUpload(int instance)
        {
        }

        /// <summary>
        /// Uploads one scanned file using only the saved settings. It blocks until the upload
        /// finishes and reports any failure as an Exception whose message starts with
        /// "RenmeNex:".
        /// </summary>
        public void Upload(string documentName)
        {
            // A missing folder becomes empty, which means the file goes directly under the
            // source's root folder.
            string destinationFolder = _settings.DestinationFolder ?? "";

            // With no configured title, the file name is used without its extension; the file
            // service adds the extension back.
            string destinationTitle = _settings.DestinationFileTitle ?? Path.GetFileNameWithoutExtension(documentName);

            string documentType = _settings.AppliedDocumentType;

            // If AppendingEnabled is null or does not name a FileAction member, TryParse fails and
            // appendSetting keeps the enum's default value.
            Enum.TryParse(_settings.AppendingEnabled, out FileAction appendSetting);

            Dictionary<string, string> documentFields = new Dictionary<string, string>();

            // Each configured field's Expression becomes the value sent for that field. A repeated
            // field name makes Dictionary.Add throw before any connection is made.
            foreach (DocumentField field in _settings.Fields)
            {
                if (field.DataType == "d:datetime" || field.DataType == "d:date")
                {
                    // If the expression does not parse, dt stays default(DateTime), and that value
                    // is converted and sent.
                    _ = DateTime.TryParse(field.Expression, out DateTime dt);
                    // The "O" round-trip format sends the value as ISO 8601 with its UTC offset,
                    // after conversion from local time to UTC.
                    documentFields.Add(field.Name, dt.ToUniversalTime().ToString("O"));
                }
                else
                    documentFields.Add(field.Name, field.Expression);
            }

            FolderSource folderSource = _settings.FolderSource;

            // An empty folder is only logged. The root-folder prefix added later still applies to
            // it.
            if (string.IsNullOrEmpty(destinationFolder))
            {
                LogInfo(Resources.DestinationFolderNotSpecified_UploadingToRootFolder);
            }
            else if (destinationFolder.Contains("[") && destinationFolder.Contains("]"))
            {
                // A folder that still holds both '[' and ']' is treated as an unfilled metadata
                // tag and cleared, so the upload falls back to the root folder.
                LogInfo(Resources.NoMetadataTagSpecified);
                destinationFolder = string.Empty;
            }

            // A document type that still holds both '[' and ']' is treated as an unfilled tag, and
            // the root document type from the settings is used instead.
            if (documentType.Equals(_settings.AppliedDocumentType) && documentType.Contains("[") && documentType.Contains("]"))
            {
                LogInfo(Resources.AppliedDocumentTypeNotSpecified + _settings.RootDocumentType);
                documentType = _settings.RootDocumentType;
            }

            // Check folder containing illegal character
            if (ContainsIllegalCharacters(destinationFolder, IllegalUtils.IllegalCharsFolderPath)) throw new Exception(Resources.FolderHasIllegalChar);

            // Check title containing illegle character
            if (ContainsIllegalCharacters(destinationTitle, IllegalUtils.IllegalCharsFileTitle)) throw new Exception(Resources.FileHasIllegalChar);

            // Slashes are normalised before the folder is joined to the root name and split on
            // '\\' further down.
            destinationFolder = destinationFolder.FixForwardAndBackSlashesInString();

            // Reads the stored credentials for the connection. Their user name also decides the
            // "User Homes\\" prefix inside the task.
            NetworkCredential credential = _connectionServices.GetCredential(_settings.ConnectionId, "Credentials");

            LogInfo(Resources.UploadingFile + documentName);
            LogInfo(Resources.ToFolder + destinationFolder);
            LogInfo(Resources.Title + destinationTitle);
            LogInfo(Resources.DocumentTypeMessage + documentType);
            LogInfo(Resources.ConnectingAsUser + credential.UserName);

            // Builds a new Connection for each upload from the server name and three service ports
            // stored under the connection id.
            Connection connection = new Connection(new ResponseParser(), new RequestWrapper(), _connectionServices.GetString(_settings.ConnectionId, "Server"),
                                                                                               _connectionServices.GetInteger(_settings.ConnectionId, "Content Service Port"),
                                                                                               _connectionServices.GetInteger(_settings.ConnectionId, "Identity Service Port"),
                                                                                               _connectionServices.GetInteger(_settings.ConnectionId, "Web Service Port"));

            // All three services share the one Connection, so the ticket that GetTicket obtains
            // inside the task covers every call they make.
            FolderService folderService = new FolderService(connection, new ResponseParser());
            MetadataService metadataService = new MetadataService(connection, new ResponseParser());
            FileService fileService = new FileService(connection, folderService, metadataService, new ResponseParser());

            try
            {
                // The async work runs on the thread pool and is waited on synchronously. This
                // keeps Upload blocking for the host, and the continuation turns a fault into a
                // single exception.
                Task.Run(async () =>
                {
                    // The ticket must come first, because the type list, root folder lookup and
                    // upload that follow all use this connection.
                    await connection.GetTicket(credential.UserName, credential.Password, CancellationToken.None).ConfigureAwait(false);

                    // Fetches every repository type once. The list is used only to check that
                    // documentType exists.
                    List<ClassEntry> types = await metadataService.GetRepositoryTypes(_cancellationTokenSource.Token, "dv").ConfigureAwait(false);

                    // The root folder's name, not its id, is taken from the user home or shared
                    // folder, depending on FolderSource.
                    string rootFolder = folderSource == FolderSource.User ? (await folderService.GetUserRootFolder(_cancellationTokenSource.Token)).NodeEntry.Name
                                                                          : (await folderService.GetUserSharedFolder(_cancellationTokenSource.Token)).NodeEntry.Name;

                    // For example, with root "Home", both "\\A\\B" and "A\\B" become "Home\\A\\B",
                    // and an empty folder becomes "Home\\".
                    destinationFolder = destinationFolder.StartsWith(@"\") ? rootFolder + destinationFolder : rootFolder + @"\" + destinationFolder;

                    // Users other than "admin" get a home folder path prefixed with "User Homes\".
                    if (credential.UserName != "admin" && folderSource == FolderSource.User) destinationFolder = "User Homes\\" + destinationFolder;

                    // All(...) is true when no type name matches ignoring case, and also when the
                    // list is empty. In both cases the upload stops with an invalid-type message.
                    if (types.All(t => string.Compare(t.Name, documentType, StringComparison.CurrentCultureIgnoreCase) != 0)) throw new Exception(Resources.InvalidDocumentTypeSpecified + documentType);

                    // GetFoldersFromSettings splits the final path into segments. For example,
                    // "User Homes\\Home\\A" becomes ["User Homes", "Home", "A"], and these are
                    // passed with the path to UploadOrUpdateFile.
                    NodeEntry _ = await fileService.UploadOrUpdateFile(documentName, Path.GetFileName(documentName), destinationFolder, destinationTitle, appendSetting, _cancellationTokenSource.Token,
                                                                       GetFoldersFromSettings(destinationFolder), documentType, documentFields).ConfigureAwait(false);
                }).ContinueWith(result =>
                {
                    // The message comes from GetExceptionMessage. Wait() then wraps this exception
                    // in an AggregateException, and GetBaseException in the catch stops at this
                    // exception because it is not an AggregateException.
                    if (result.IsFaulted && result.Exception != null) throw new Exception(result.Exception.GetExceptionMessage(), result.Exception);
                }).Wait();
            }
            catch (Exception ex)
            {
                // Only the innermost message survives, under a "RenmeNex:" prefix. The stack and
                // inner exceptions are not kept.
                if (ex is AggregateException baseException)
                {
                    // Exceptions thrown before the task starts, such as illegal-character errors,
                    // are not AggregateExceptions. Those are rethrown unchanged by the else
                    // branch.
                    throw new Exception("RenmeNex:"  + baseException.GetBaseException().Message);
                }
                else
                    throw;
            }

            LogInfo(Resources.UploadCompleted);
        }

        /// <summary>
        /// Works like Upload, but the caller supplies the folder, title and field values. Log and
        /// error texts are fixed strings instead of resources.
        /// </summary>
        public void UploadExternal(string documentName, Dictionary<string, string> metadataDic, string name, string folder)
        {
            // A null folder argument falls back to the settings folder and then to an empty
            // string. An empty string argument is kept as it is.
            string destinationFolder = folder ?? _settings.DestinationFolder ?? "";

            // A caller-supplied name wins. Otherwise the title is the file name without its
            // extension, as in Upload.
            string destinationTitle = string.IsNullOrWhiteSpace(name) ? Path.GetFileNameWithoutExtension(documentName) ?? _settings.DestinationFileTitle : name;

            // The document type always comes from the settings. The caller cannot override it.
            string documentType = _settings.AppliedDocumentType;

            Dictionary<string, string> documentFields = new Dictionary<string, string>();

            foreach (DocumentField field in _settings.Fields)
            {
                // Field names are matched with ordinal ==. When nothing matches, FirstOrDefault
                // returns the default pair, whose Key is null.
                KeyValuePair<string, string> metadata = metadataDic.FirstOrDefault(x => x.Key == field.Name);
                // Settings fields the caller did not supply are skipped. Caller keys that are not
                // settings fields are ignored.
                if (metadata.Key is null) continue;
                if (field.DataType == "d:datetime" || field.DataType == "d:date")
                {
                    // DateTime.Parse throws on an unparsable value. This runs outside the try, so
                    // the FormatException reaches the caller unchanged.
                    DateTime dt = DateTime.Parse(metadata.Value);
                    documentFields.Add(field.Name, dt.ToUniversalTime().ToString("O"));
                }
                else
                    documentFields.Add(field.Name, metadata.Value);
            }

            FolderSource folderSource = _settings.FolderSource;

            // If parsing fails, appendSetting keeps the enum's default value, as in Upload.
            Enum.TryParse(_settings.AppendingEnabled, out FileAction appendSetting);

            // An empty folder is only logged. A value with both brackets is cleared, as in Upload.
            if (string.IsNullOrEmpty(destinationFolder))
            {
                LogInfo("Destination folder not specified. Uploading to root folder.");
            }
            else if (destinationFolder.Contains("[") && destinationFolder.Contains("]"))
            {
                LogInfo("No metadata tag value specified for destination folder. Uploading to root folder.");
                destinationFolder = string.Empty;
            }

            // A type that still holds both brackets is replaced by the root document type.
            if (documentType.Equals(_settings.AppliedDocumentType) && documentType.Contains("[") && documentType.Contains("]"))
            {
                LogInfo("Applied document type not specified. Applying root document type:" + _settings.RootDocumentType);
                documentType = _settings.RootDocumentType;
            }

            // Check folder containing illegal character
            if (ContainsIllegalCharacters(destinationFolder, IllegalUtils.IllegalCharsFolderPath)) throw new Exception("Destination folder name contains illegal characters.Upload cancelled.");

            // Check title containing illegle character
            if (ContainsIllegalCharacters(destinationTitle, IllegalUtils.IllegalCharsFileTitle)) throw new Exception("File name contains illegal characters.Upload cancelled.");


            // Slashes are normalised before the path is joined to the root name and split on '\\'.
            destinationFolder = destinationFolder.FixForwardAndBackSlashesInString();

            // The user name from these credentials decides the prefixes added inside the task.
            NetworkCredential credential = _connectionServices.GetCredential(_settings.ConnectionId, "Credentials");

            LogInfo("Uploading file:" + documentName);
            LogInfo("To folder:" + destinationFolder);
            LogInfo("Title:" + destinationTitle);
            LogInfo("Document Type:" + documentType);
            LogInfo("Connecting as user:" + credential.UserName);

            // Each call builds a new Connection and a new set of services from the stored server
            // and ports.
            Connection connection = new Connection(new ResponseParser(), new RequestWrapper(), _connectionServices.GetString(_settings.ConnectionId, "Server"),
                                                                                               _connectionServices.GetInteger(_settings.ConnectionId, "Content Service Port"),
                                                                                               _connectionServices.GetInteger(_settings.ConnectionId, "Identity Service Port"),
                                                                                               _connectionServices.GetInteger(_settings.ConnectionId, "Web Service Port"));

            FolderService folderService = new FolderService(connection, new ResponseParser());
            MetadataService metadataService = new MetadataService(connection, new ResponseParser());
            FileService fileService = new FileService(connection, folderService, metadataService, new ResponseParser());

            try
            {
                // The work runs on the thread pool and the caller is blocked until it ends.
                // Failures surface through the continuation and the catch below.
                Task.Run(async () =>
                {
                    await connection.GetTicket(credential.UserName, credential.Password, CancellationToken.None).ConfigureAwait(false);
                    List<ClassEntry> types = await metadataService.GetRepositoryTypes(_cancellationTokenSource.Token, "dv").ConfigureAwait(false);
                    string rootFolder = folderSource == FolderSource.User ? (await folderService.GetUserRootFolder(_cancellationTokenSource.Token)).NodeEntry.Name
                                                                          : (await folderService.GetUserSharedFolder(_cancellationTokenSource.Token)).NodeEntry.Name;
                    // For example, root "Home" with "A" gives "Home\\A", and with "\\A" also gives
                    // "Home\\A".
                    destinationFolder = destinationFolder.StartsWith(@"\") ? rootFolder + destinationFolder : rootFolder + @"\" + destinationFolder;
                    if (credential.UserName != "admin" && folderSource == FolderSource.User) destinationFolder = "User Homes\\" + destinationFolder;
                    // Unlike Upload, a non-admin user on the shared source also gets a "Shared\\"
                    // prefix.
                    if (credential.UserName != "admin" && folderSource == FolderSource.Shared) destinationFolder = "Shared\\" + destinationFolder;
                    // The type must match a repository type name ignoring case. An empty type list
                    // also fails this check.
                    if (types.All(t => string.Compare(t.Name, documentType, StringComparison.CurrentCultureIgnoreCase) != 0)) throw new Exception("Invalid document type specified:" + documentType);
                    NodeEntry _ = await fileService.UploadOrUpdateFile(documentName, Path.GetFileName(documentName), destinationFolder, destinationTitle, appendSetting, _cancellationTokenSource.Token,
                                                                       GetFoldersFromSettings(destinationFolder), documentType, documentFields).ConfigureAwait(false);
                }).ContinueWith(result =>
                {
                    // Wait() wraps this exception in an AggregateException, which the catch turns
                    // into a "RenmeNex:"-prefixed message.
                    if (result.IsFaulted && result.Exception != null) throw new Exception(result.Exception.GetExceptionMessage(), result.Exception);
                }).Wait();
            }
            catch (Exception ex)
            {
                // Errors raised before the task, such as illegal-character checks, are rethrown as
                // they are.
                if (ex is AggregateException baseException)
                {
                    throw new Exception("RenmeNex:" + baseException.GetBaseException().Message);
                }
                else
                    throw;
            }

            LogInfo("Upload completed.");
        }

        /// <summary>
        /// The same collection instance is returned every time, so bindings see later changes made
        /// by LoadDocumentTypeFields.
        /// </summary>
        public ObservableCollection<PropertyDefinition> Fields => _fields;
        #endregion

        #region Implement

        /// <summary>
        /// Copies properties into Fields, skipping names that start with "cm". A null list leaves
        /// Fields as it was, while an empty list just clears it.
        /// </summary>
        private void LoadDocumentTypeFields(ObservableCollection<PropertyDefinition> propertyDefinitions)
        {
            if (propertyDefinitions is null) return;
            Fields.Clear();
            foreach (PropertyDefinition propertyDefinition in propertyDefinitions)
            {
                // StartsWith(string) uses the current culture. Any property whose name begins with
                // "cm" is skipped.
                if (propertyDefinition.Name.StartsWith("cm")) continue;
                Fields.Add(propertyDefinition);
            }
        }

        public ObservableCollection<DocumentTypeTreeItem> DocumentTypes => _documentTypes;

        /// <summary>
        /// Loads the repository's type tree, selects the root type named in the settings, and
        /// returns the filtered Fields of that type. The call blocks until all of this finishes.
        /// </summary>
        public object GetTypes()
        {
            // Fails early when no connection id is set or the host no longer knows it. A null
            // connection map also counts as not found.
            if (_settings.ConnectionId is null || _connectionServices.GetConnections()?.ContainsKey(_settings.ConnectionId) != true) 
                throw new Exception($"RenmeNex:{Resources.ConnectionNotFound}");

            try
            {                
                Connection connection = new Connection(
                    new ResponseParser(),
                    new RequestWrapper(),
                    _connectionServices.GetString(_settings.ConnectionId, "Server"),
                    _connectionServices.GetInteger(_settings.ConnectionId, "Content Service Port"),
                    _connectionServices.GetInteger(_settings.ConnectionId, "Identity Service Port"),
                    _connectionServices.GetInteger(_settings.ConnectionId, "Web Service Port"));

                NetworkCredential credential = _connectionServices.GetCredential(_settings.ConnectionId, "Credentials");

                MetadataService metadataService = new MetadataService(connection, new ResponseParser());
                List<ClassEntry> types = new List<ClassEntry>();

                // The ticket has to be obtained before the type list can be read on the same
                // connection. The caller is blocked until both calls finish.
                Task.Run(async () =>
                {
                    await connection.GetTicket(credential.UserName, credential.Password, CancellationToken.None).ConfigureAwait(false);
                    types = await metadataService.GetRepositoryTypes(_cancellationTokenSource.Token, "dv").ConfigureAwait(false);
                }).Wait();

                // Arranges the flat type list into the tree that DocumentTypes binds to.
                DocumentTypeTree.Build(types, DocumentTypes);

                // The match is made on item Id, ignoring case, with a depth-first search. If
                // nothing matches, GetTypes throws before either selection changes.
                DocumentTypeTreeItem foundType = FindDocumentTreeItem(_settings.RootDocumentType, DocumentTypes);
                SelectedRootDocumentType = foundType ?? throw new Exception("Cannot recognize document");
                // Both selections start on the same item, the root type from the settings.
                SelectedAppliedDocumentType = foundType;

                // Must run after SelectedRootDocumentType is set, because it reads that type's
                // name.
                LoadPropertyDefinitions(metadataService);
                // Fields is built from the definitions just loaded, minus the "cm"-prefixed ones.
                LoadDocumentTypeFields(PropertyDefinitions);

                return Fields;
            }
            catch (Exception ex)
            {
                // Failures from the waited task arrive as an AggregateException and are reduced to
                // their base message with a "RenmeNex:" prefix. Other exceptions pass through.
                if (ex is AggregateException baseException)
                {
                    throw new Exception("RenmeNex:" + baseException.GetBaseException().Message);
                }
                else
                    throw;
            }
        }

        public ObservableCollection<PropertyDefinition> PropertyDefinitions => _propertyDefinitions;

        /// <summary>
        /// Replaces PropertyDefinitions with the properties of SelectedRootDocumentType. It needs
        /// that property and its RelationalObject to be set, and blocks while it fetches them.
        /// </summary>
        public void LoadPropertyDefinitions(MetadataService metadataService)
        {
            List<PropertyDefinition> properties = null;

            Task.Run(async () =>
            {
                {
                    // The metadata service uses the connection's existing ticket. GetTypes takes
                    // the ticket before it calls this method.
                    properties = await metadataService.GetProperties(SelectedRootDocumentType.RelationalObject.Name, _cancellationTokenSource.Token);
                }
            }).Wait();

            // The list is cleared before the result is checked, so a null or empty result leaves
            // PropertyDefinitions empty.
            PropertyDefinitions.Clear();

            if (properties is null || !properties.Any()) return;

            foreach (PropertyDefinition propertyDefinition in properties)
            {
                PropertyDefinitions.Add(propertyDefinition);
            }
        }

        public DocumentTypeTreeItem SelectedAppliedDocumentType { get => _selectedAppliedDocumentType; set => _selectedAppliedDocumentType = value; }

        public DocumentTypeTreeItem SelectedRootDocumentType { get => _selectedRootDocumentType; set => _selectedRootDocumentType = value; }

        /// <summary>
        /// Searches depth-first, checking each item before its children, and returns the first item
        /// whose Id equals the name ignoring case. For example, in A(B, C) followed by D, the
        /// search order is A, B, C, D. Returns null when there is no match.
        /// </summary>
        private static DocumentTypeTreeItem FindDocumentTreeItem(string name, IEnumerable<DocumentTypeTreeItem> collection)
        {
            foreach (DocumentTypeTreeItem item in collection)
            {
                if (string.Compare(item.Id, name, StringComparison.CurrentCultureIgnoreCase) == 0) return item;

                DocumentTypeTreeItem found = FindDocumentTreeItem(name, item.Children);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Splits a backslash path into its non-empty segments. For example, "Home\\\\A\\" becomes
        /// ["Home", "A"]. A null, empty or whitespace-only path returns null instead of an empty
        /// array.
        /// </summary>
        private static string[] GetFoldersFromSettings(string selectedFilePath)
        {
            string[] foldersToCreate = null;

            if (!string.IsNullOrWhiteSpace(selectedFilePath)) foldersToCreate = selectedFilePath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);

            return foldersToCreate;
        }

        /// <summary>
        /// Null or empty values never count as illegal. Anything else is tested against the given
        /// regular expression.
        /// </summary>
        private bool ContainsIllegalCharacters(string property, System.Text.RegularExpressions.Regex pattern)
        {
            if (string.IsNullOrEmpty(property)) return false;
            if (pattern.IsMatch(property))
            {
                return true;
            }
            return false;
        }

        public string TargetFolderPath { get => _targetFolderPath; set => _targetFolderPath = value; }

        /// <summary>
        /// Fills Folders with the children of the source's root folder when folder is empty.
        /// Otherwise it fills Folders with the children of the folder reached by walking folder's
        /// segments from that root. Returns null when the connection is unknown or any step throws.
        /// </summary>
        public async Task<object> GetFolders(string folder, string folderSource)
        {
            // A missing connection gives null instead of an exception, which is unlike GetTypes.
            if (_settings.ConnectionId is null || _connectionServices.GetConnections()?.ContainsKey(_settings.ConnectionId) != true) return null;

            try
            {
                Connection connection = new Connection(
                   new ResponseParser(),
                   new RequestWrapper(),
                   _connectionServices.GetString(_settings.ConnectionId, "Server"),
                   _connectionServices.GetInteger(_settings.ConnectionId, "Content Service Port"),
                   _connectionServices.GetInteger(_settings.ConnectionId, "Identity Service Port"),
                   _connectionServices.GetInteger(_settings.ConnectionId, "Web Service Port"));


                NetworkCredential credential = _connectionServices.GetCredential(_settings.ConnectionId, "Credentials");
                // The ticket is obtained first and the calling thread blocks until it is ready.
                // All later FolderService calls use it.
                Task.Run(async () =>
                {
                    await connection.GetTicket(credential.UserName, credential.Password, CancellationToken.None);
                }).Wait();

                // Check folder containing illegal character
                if (ContainsIllegalCharacters(folder, IllegalUtils.IllegalCharsFolderPath)) throw new Exception("Destination folder name contains illegal characters.Upload cancelled.");
                // The new service is stored in the shared property, so a later GetSubFoldersAsync
                // call uses this connection.
                FolderService = new FolderService(connection, new ResponseParser());
                // Folders is a shared field and is emptied on every call. Callers always get back
                // the same collection instance.
                Folders.Clear();
                List<string> foldersList = new List<string>();
                folder = folder.FixForwardAndBackSlashesInString();
                string rootFolder = "";
                // folderSource is compared to the enum member names. Any other string with an
                // empty folder falls through to the general path, which walks from the user root.
                if (folderSource ==  FolderSource.User.ToString() && string.IsNullOrEmpty(folder))
                {
                     // Listing children uses the root's id, not its name as in Upload.
                     rootFolder = (await FolderService.GetUserRootFolder()).NodeEntry.Id;
                    // Replaces the current thread's SynchronizationContext with a plain one, whose
                    // posts go to the thread pool. The change stays on that thread after the
                    // method returns.
                    System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());
                    foldersList.AddRange(folder.Split(new[] { '\\' }).ToList().Where(x=> x!=""));
                    // .Result blocks until the child list arrives. Each child becomes a top-level
                    // UserFolder with no parent.
                    var userFolders =  FolderService.GetFoldersById(rootFolder).Result;
                    foreach (var entry in userFolders.List.Entries)
                    {
                        Folders.Add(new UserFolder(null, entry.NodeEntry.Id, entry.NodeEntry.Name));
                    }
                    return Folders;
                }
                else if (folderSource ==  FolderSource.Shared.ToString() && string.IsNullOrEmpty(folder))
                {
                    // The same listing as the user branch, starting from the shared folder's id.
                    rootFolder = (await FolderService.GetUserSharedFolder()).NodeEntry.Id;
                    System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());
                    foldersList.AddRange(folder.Split(new[] { '\\' }).ToList().Where(x => x != ""));
                    var userFolders = FolderService.GetFoldersById(rootFolder).Result;
                    foreach (var entry in userFolders.List.Entries)
                    {
                        Folders.Add(new UserFolder(null, entry.NodeEntry.Id, entry.NodeEntry.Name));
                    }
                    return Folders;
                }
                // Installs a plain SynchronizationContext on the current thread before the
                // blocking .Result call further down.
                System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Threading.SynchronizationContext());
                // The folder's own path is walked from the source's root folder, one sub-folder by id at a time.
                var selectedRootFolder = (folderSource == FolderSource.Shared.ToString() ? await FolderService.GetUserSharedFolder() : await FolderService.GetUserRootFolder()).NodeEntry.Id;
                // For example, "A\\B" from root R looks up A under R, then B under A, and keeps
                // only the last id. A segment that is not found ends in the catch and the method
                // returns null.
                foreach (var name in folder.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
                    selectedRootFolder = (await FolderService.GetFolderById(selectedRootFolder, name, CancellationToken.None)).Id;
                // The children of the folder the walk reached become the top-level entries of
                // Folders.
                var folders =  FolderService.GetFoldersById(selectedRootFolder).Result;
                foreach (var entry in folders.List.Entries)
                {
                    Folders.Add(new UserFolder(null, entry.NodeEntry.Id, entry.NodeEntry.Name));
                }
                return Folders;
            }
            catch (Exception)
            {
                // Every failure is reduced to null, including the illegal-character check above,
                // because that check runs inside the try.
                return null;
            }
        }

        public ObservableCollection<UserFolder> Folders => _folders;

        /// <summary>
        /// Shared between GetFolders, GetFoldersAsync and GetSubFoldersAsync. It must be set by one
        /// of the first two before sub-folders can be loaded.
        /// </summary>
        private FolderService FolderService { get => _folderService; set => _folderService = value; }

        /// <summary>
        /// Builds the folder tree for the setup UI on the thread pool. It shows the source's root
        /// as a single "Home" node, loads that node's children, then expands the nodes along the
        /// folder path. Errors and cancellation show up as alerts, not exceptions.
        /// </summary>
        public async Task GetFoldersAsync(string folderSource, string folder, IConnection connection)
        {
            // The service is also stored in FolderService because GetSubFoldersAsync reads the
            // property, not this local variable.
            FolderService folderService = new FolderService(connection, new ResponseParser());
            FolderService = folderService;
            // This token source is local and nothing shown cancels it.
            CancellationTokenSource canCancellationTokenSource = new CancellationTokenSource();

            await ExecuteDmsAction(async token =>
            {
                Folders.Clear();

                NodeEntryWrapper<NodeEntry> rootFolder;
                // Any folderSource other than "User" uses the shared folder.
                if (folderSource == FolderSource.User.ToString())
                {
                    rootFolder = await folderService.GetUserRootFolder(token);
                }
                else{
                    rootFolder = await folderService.GetUserSharedFolder(token);
                }
                // When this throws, the task ends as Canceled because the token matches the one
                // given to Task.Run, and ExecuteDmsAction shows its cancelled alert.
                token.ThrowIfCancellationRequested();

                // Show the root folder
                UserFolder model = new UserFolder(null, rootFolder.NodeEntry.Id, "Home");
                // The root is shown as "Home" whatever its real name, so paths given to
                // SelectCurrentFolder must start with "Home".
                Folders.Add(model);

                if (Folders.Any()) await GetSubFoldersAsync(Folders.First(), token);

                // This runs after the first level is loaded, because matching starts at Home's
                // already-filled SubFolders.
                await SelectCurrentFolder(folder, token, folderService);
            }, Resources.LoadingFolders, canCancellationTokenSource.Token);
        }

        /// <summary>
        /// Replaces parentFolder's children with the folders listed under its id, each linked back
        /// to the parent. It needs FolderService to be set first.
        /// </summary>
        public async Task GetSubFoldersAsync(UserFolder parentFolder, CancellationToken token)
        {
            // Load SubFolders
            parentFolder.SubFolders.Clear();

            EntriesListWrapper<NodeEntryWrapper<NodeEntry>> folders = await FolderService.GetFoldersById(parentFolder.Id, token);

            foreach (NodeEntryWrapper<NodeEntry> childFolder in folders.List.Entries)
            {
                // Cancellation is checked after the list arrives and once per child. Children
                // added before the check stay in SubFolders.
                token.ThrowIfCancellationRequested();

                parentFolder.SubFolders.Add(new UserFolder(parentFolder, childFolder.NodeEntry.Id, childFolder.NodeEntry.Name));
            }
        }

        /// <summary>
        /// Lets the UI load sub-folders for a node it passes as an object. A non-UserFolder
        /// argument fails the cast inside the task and is shown as an alert.
        /// </summary>
        public async Task GetSubFoldersExAsync(object parentFolder, CancellationToken token)
        {
            await ExecuteDmsAction(async subToken => { await GetSubFoldersAsync((UserFolder)parentFolder, subToken); }, Resources.LoadingFolders, token);
        }

        /// <summary>
        /// Executes the DMS action.
        /// </summary>
        protected Task ExecuteDmsAction(Func<CancellationToken, Task> action, string busyContent, CancellationToken token)
        {
            // The same token both goes to the action and can cancel the Task.Run scheduling
            // itself.
            Task t = Task.Run(async () => { await action.Invoke(token); }, token);

            // FromCurrentSynchronizationContext captures the caller's context. It throws
            // InvalidOperationException when the calling thread has none, so callers must be on a
            // thread with a context, such as the UI thread.
            return t.ContinueWith(result =>
            {
                // A cancelled or faulted action only produces an alert. The returned continuation
                // still completes normally, so awaiting callers do not see the error.
                if (result.Status == TaskStatus.Canceled)
                {
                    TelerikWindowManager.Alert("RenmeNex", Resources.OperationWasCancelled, default, Resources.OkButtonLabel);
                }
                else
                {
                    if (result.IsFaulted && result.Exception != null)
                    {
                        TelerikWindowManager.Alert("RenmeNex", result.Exception.GetExceptionMessage(), default, Resources.OkButtonLabel);
                    }
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Walks the nodes along a backslash path and loads the children of each matched node. It
        /// stops silently at the first segment with no match.
        /// </summary>
        private async Task SelectCurrentFolder(string currentFolder, CancellationToken token, FolderService folderService)
        {
            if (!string.IsNullOrWhiteSpace(currentFolder))
            {
                // For example, "Home\\A\\B" becomes [Home, A, B]. Home is matched among the
                // top-level Folders, then A in Home's loaded children, then B in A's children, and
                // each matched node's children are loaded as the walk goes.
                List<string> parts = currentFolder.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).ToList();
                ICollection<UserFolder> subFolders = null;

                UserFolder currentFolderModel = null;
                if (parts.Any())
                {
                    // Names are compared ignoring case with the invariant culture. Two folders
                    // whose names differ only in case make SingleOrDefault throw.
                    currentFolderModel = Folders.SingleOrDefault(f => string.Compare(parts[0], f.FolderDisplayName, StringComparison.InvariantCultureIgnoreCase) == 0);
                    // If the first segment matches no top-level folder, nothing is expanded.
                    if (currentFolderModel is null) return;

                    subFolders = currentFolderModel.SubFolders;
                    parts.RemoveAt(0);
                }

                // subFolders is null only if parts was empty from the start.
                while (parts.Any() && subFolders != null)
                {
                    UserFolder nextFolder = subFolders.SingleOrDefault(f => string.Compare(parts[0], f.FolderDisplayName, StringComparison.InvariantCultureIgnoreCase) == 0);
                    // A segment with no matching child ends the walk. Nodes already expanded stay
                    // loaded.
                    if (nextFolder is null) break;

                    parts.RemoveAt(0);

                    currentFolderModel = nextFolder;
                    // Children are fetched only once a node is matched. The next segment then
                    // searches these new children.
                    await GetSubFoldersAsync(currentFolderModel, token);

                    subFolders = currentFolderModel.SubFolders;
                }
            }
        }

        private void DoLogMessage(object sender, LogMessageEventArgs args)
        {
            // With no subscribers, the message is dropped.
            LogMessageEvent?.Invoke(sender, args);
        }

        private void LogInfo(string message)
        {
            // Every message from this class goes out as LogType.Info, with the connector as
            // sender.
            DoLogMessage(this, new LogMessageEventArgs(LogType.Info, message));
        }
        #endregion
    }
}
