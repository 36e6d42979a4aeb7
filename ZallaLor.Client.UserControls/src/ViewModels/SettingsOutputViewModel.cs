/*
 * Backs the output settings screen: Initialise copies the stored output and user-session settings
 * into bindable properties, the view edits them, and Save validates connector instance names and
 * writes the values back. LoadConnectorComponents runs through the InitializeConnectors command
 * and, once it has completed, does nothing on later calls. It loads connector components from a
 * Connectors folder beside the running executable and builds the two controls shown as Content and
 * ConnectionContent. After a successful Elevate, Save hands the values to ZallaLor.Elevation.exe
 * on its command line instead of persisting them itself. Several setters run
 * CheckZallaLorVisibility so the view re-reads IsSvInstallation, and while that is true Save
 * writes nothing.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Linq;
using Qualeto.Connector.RenmeNex;
using Qualeto.Connectors;
using Qualeto.Settings;
using Qualeto.Settings.Interfaces;
using Qualeto.Settings.Sql;
using Qualeto.Types;
using Caliburn.Micro;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Common;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.UserControls.Properties;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Views;
using ZallaLor.Elevation;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Interfaces;
using ZallaLor.Ui.Common;

namespace ZallaLor.Client.UserControls.ViewModels
{
    /// <summary>
    /// View model for output screen
    /// </summary>
    public class SettingsOutputViewModel : SettingsViewModelBase, IOutputSettingsScreen
    {
        /// <summary>
        /// Output settings read by Initialise and LoadConnectorComponents and written by Save;
        /// DoSave reads them again to build the helper's arguments.
        /// </summary>
        private IOutputSettings _outputSettings;
        private readonly IPersistence<IOutputSettings> _outputSettingsPersistence;
        private readonly IUserSessionSettings _userSessionSettings;
        private readonly IPersistence<IUserSessionSettings> _userSessionPersistence;
        private readonly IAuthenticationScreen _authenticationScreen;
        /// <summary>
        /// Wraps LoadConnectorComponents so the view can trigger connector loading; the command
        /// parameter is ignored.
        /// </summary>
        private readonly ICommand _initializeConnectors;
        /// <summary>
        /// Wraps RefreshSvInstallation; the setters of the server, flag and timeout properties
        /// execute it after each change.
        /// </summary>
        private readonly ICommand _checkZallaLorVisibility;

        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsOutputViewModel()
        {
        }

        /// <summary>
        /// The constructor ZallaLor.Client.Desktop's container calls: the output and session settings with their persistence, and the
        /// login dialog that asks for the credentials to elevate with.
        /// </summary>
        public SettingsOutputViewModel(IEventAggregator eventAggregator, IOutputSettings outputSettings, IPersistence<IOutputSettings> outputSettingsPersistence, IUserSessionSettings userSessionSettings, IPersistence<IUserSessionSettings> userSessionPersistence, IAuthenticationScreen authenticationScreen) : base(eventAggregator)
        {
            _outputSettings = outputSettings;
            _outputSettingsPersistence = outputSettingsPersistence;
            _userSessionSettings = userSessionSettings;
            _userSessionPersistence = userSessionPersistence;
            _authenticationScreen = authenticationScreen;
            // The commands capture instance methods, so they can only be built here, after the
            // fields they read are assigned.
            _initializeConnectors = new DelegateCommand(LoadConnectorComponents);
            _checkZallaLorVisibility = new DelegateCommand(RefreshSvInstallation);
        }

        /// <summary>
        /// Gets whether this instance is an SV installation.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is SV installation; otherwise, <c>false</c>.
        /// </value>
        public bool IsSvInstallation
        {
            // True only while the base class's CapturePackType equals LocalServer; Save then
            // returns before writing any value.
            get { return CapturePackType == CapturePackType.LocalServer; }
        }

        /// <summary>
        /// Gets the initialize connectors command.
        /// </summary>
        /// <value>
        /// The initialize connectors command.
        /// </value>
        public ICommand InitializeConnectors
        {
            get { return _initializeConnectors; }
        }

        /// <summary>
        /// Gets the command that refreshes the SV installation state.
        /// </summary>
        public ICommand CheckZallaLorVisibility
        {
            get { return _checkZallaLorVisibility; }
        }

        /// <summary>
        /// Loads the definition of the connector components.
        /// </summary>
        /// <param name="ob"></param>
        private void LoadConnectorComponents(object ob)
        {
            // Set only at the end of a successful run, so a load that throws part-way is attempted
            // again on the next execute.
            if (_loaded)
            {
                return;
            }

            // Controller holds the container only for the length of this method and is cleared at
            // the end.
            Controller = _outputSettings.ConnectorsContainer;
            // The folder of the running executable, not the working directory; for example
            // C:\App\ZallaLor.exe gives C:\App\Connectors. If the directory name is null,
            // _connectorsPath keeps its previous value.
            string s = Process.GetCurrentProcess().MainModule.FileName;
            string assemblyFolder = Path.GetDirectoryName(s);
            if (assemblyFolder != null)
            {
                _connectorsPath = Path.Combine(assemblyFolder, "Connectors");
            }

            // Connectors are loaded for the current UI culture name, for example "de-DE", so their
            // texts follow the UI language.
            Controller.LoadConnectors(_connectorsPath, CultureInfo.CurrentUICulture.Name);
            Connectors = _outputSettings.Connectors;
            CreateControl(_outputSettings);

            // Only loaded connectors whose component implements IQualetoConnections feed the
            // connections control; any others are filtered out by OfType.
            SqlConnectorConnections instanceNameConnectorConnections = new SqlConnectorConnections(Controller.Connectors.Values.Select(w => w.Connector).OfType<IQualetoConnections>(), false);
            CreateConnectionControl(_outputSettings, instanceNameConnectorConnections);

            // The password stays a SecureString here; it is only turned into plain text in DoSave.
            SvUserName = _userSessionSettings.Username;
            SvPassword = _userSessionSettings.Password;

            _loaded = true;

            Controller = null;
        }

        private void CreateControl(IOutputSettings outputSettings)
        {
            // Builds a fresh control on each call, and Content's setter raises the change so the
            // view swaps it in.
            ConnectorSettings control = new ConnectorSettings(outputSettings);
            Content = control;
        }

        private void CreateConnectionControl(IOutputSettings outputSettings, IConnectorConnections connections)
        {
            // The field is assigned directly and then again through the property, because only the
            // property setter raises the change notification.
            _connectionContent = new InstanceNameConnectorSettingsControl(outputSettings.ConnectorsContainer, connections);
            ConnectionContent = _connectionContent;
        }

        /// <summary>
        /// Content
        /// </summary>
        public ContentControl Content
        {
            get
            {
                return _content;
            }

            private set
            {
                _content = value;
                NotifyOfPropertyChange(() => Content);
            }
        }

        /// <summary>
        /// Connection content
        /// </summary>
        public ContentControl ConnectionContent
        {
            get
            {
                return _connectionContent;
            }

            private set
            {
                _connectionContent = value;
                NotifyOfPropertyChange(() => ConnectionContent);
            }
        }

        /// <summary>
        /// Definition of the connectors.
        /// </summary>
        public IConnectors Connectors
        {
            // Backed by the public field connectors; Save reads it to check for duplicate instance
            // names.
            get { return connectors; }
            private set
            {
                connectors = value;
                NotifyOfPropertyChange(() => Connectors);
            }
        }

        /// <summary>
        /// Gets/sets the root element
        /// </summary>
        public XElement RootElement
        {
            // Plain get and set on rootElement, with no change notification.
            get { return rootElement; }
            set { rootElement = value; }
        }

        /// <summary>
        /// Whether the user is logged in with elevated permissions
        /// </summary>
        /// <returns>Returns true if in elevated mode</returns>
        private static bool IsAdministrator()
        {
            // The identity is disposed once the role check is done. Under UAC a filtered token
            // reports false for the Administrators role until the process runs elevated.
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        /// <summary>
        /// Calls the elevate dialog to elevate user's privileges
        /// </summary>
        public void Elevate()
        {
            try
            {
                // False means the login dialog was cancelled or failed; the screen then stays as
                // it was.
                if (!_authenticationScreen.ShowLogin(true))
                {
                    return;
                }

                // A false result shows the settings error and leaves _hasBeenElevated unset, so
                // Save keeps persisting directly.
                if (!SettingsPersistenceFactory.SaveSettings(_authenticationScreen.UserName, _authenticationScreen.Password, _authenticationScreen.Domain))
                {
                    SafeExecuter.ShowMessageBox(null,
                                    Resources.ScreenManager_ErrorLoadingSettings,
                                    Application.Current.MainWindow,
                                    null);
                    return;
                }

                // From now on Save routes through DoSave and skips the direct output-settings
                // persistence.
                _hasBeenElevated = true;

                // Elevation is one-way for this instance: the elevate action is turned off and the
                // edit controls are enabled.
                CanElevate = false;
                IsEnabled = true;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the dialog, is logged and its full text shown
                // instead of propagating to the caller.
                Logger.Error(ex);
                SafeExecuter.ShowMessageBox(null, ex.ToString(), Application.Current.MainWindow, null);
            }
        }

        /// <summary>
        /// Returns an empty settings hash.
        /// </summary>
        /// <returns></returns>
        protected override byte[] GetSettingsHash()
        {
            // Always an empty array, whatever the current settings.
            return Array.Empty<byte>();
        }

        private bool InstanceNamesAreValid(IConnectors _connectors)
        {
            // Groups by the (Name, InstanceName) pair and reports valid only when no pair occurs
            // twice. Two connectors both named "Sql" with instance "A" make it false; "Sql"/"A"
            // and "Sql"/"B" pass. An empty list is valid.
            return _connectors.Connectors
                              .GroupBy(c => new ValueTuple<string, string>(c.Name, c.InstanceName))
                              .Where(g => g.Count() > 1)
                              .Select(g => g.Key)
                              .ToList()
                              .Any() == false;
        }

        /// <summary>
        /// Saves the screens properties.
        /// </summary>
        protected override void Save()
        {
            // Runs before anything is written, so a duplicate instance name aborts the whole save
            // with a displayed error. A null Connectors, or a null inner list, skips the check.
            if (Connectors?.Connectors != null && !InstanceNamesAreValid(Connectors))
            {
                throw new Qualeto.CSCommon.ShowError(Resources.ConnectorsInstanceIdsInvalid);
            }

            if (IsSvInstallation)
            {
                return;
            }

            // The screen's properties are copied into the settings object and saved there before
            // either persistence path runs, so DoSave reads these updated values.
            _outputSettings.HideOpenButton = HideOpenButton;
            _outputSettings.ShowLoggedInAs = ShowLoggedInAs;
            _outputSettings.AutoSelectedLastTemplate = AutomaticallySelectLastTemplate;
            _outputSettings.SvServerAddress = SvServerAddress;
            _outputSettings.SvServerPort = SvServerPort;
            _outputSettings.SvUseSsl = SvUseSsl;
            _outputSettings.SvTimeout = SvConnectionTimeout;
            _outputSettings.Save();

            // The user session is always saved and persisted directly, whether or not the screen
            // has been elevated.
            _userSessionSettings.Username = SavedUserName;
            _userSessionSettings.DisplayName = DisplayName;
            _userSessionSettings.Save();
            _userSessionPersistence?.Persist(_userSessionSettings);


            // After elevation the helper process writes the output settings, so the direct Persist
            // call below is skipped.
            if (_hasBeenElevated)
            {
                DoSave();
                return;
            }
            _outputSettingsPersistence?.Persist(_outputSettings);
        }

        private void DoSave()
        {
            try
            {
                // The three flags are written as lowercase "true" or "false". SvUseSsl goes
                // through string.Format's bool formatting instead, giving "True" or "False".
                string hideOpenButton = _outputSettings.HideOpenButton ? "true" : "false";
                string showLoggedInAs = _outputSettings.ShowLoggedInAs ? "true" : "false";
                string automaticallySelectLastTemplate = _outputSettings.AutoSelectedLastTemplate ? "true" : "false";
                string svServerAddress = _outputSettings.SvServerAddress;
                // Null becomes an empty string, so Base64Encode never receives null; an empty
                // password is passed on as an empty /SvPassword value.
                string plainSvPassword = ToPlainString(_userSessionSettings.Password);
                string base64SvPassword = Base64Encode(plainSvPassword);

                Process elevation;
                Process process = new Process()
                {
                    StartInfo = new ProcessStartInfo()
                    {
                        FileName = "ZallaLor.Elevation.exe",
                        Arguments = string.Format("/ServerAddress=\"{0}\" /ServerPort={1} /SvUseSsl={2} /HideOpenButton={3} /ShowLoggedInAs={4} /AutoSelectLastTemplate={5} /SvServerAddress=\"{6}\" /SvPassword={7}", EscapeArgument(_outputSettings.SvServerAddress), _outputSettings.SvServerPort, _outputSettings.SvUseSsl, hideOpenButton, showLoggedInAs, automaticallySelectLastTemplate, EscapeArgument(svServerAddress), base64SvPassword),
                        UseShellExecute = true
                    }
                };

                elevation = process;

                // Start returns false when no new process was started; the save then ends silently
                // with no message.
                if (!elevation.Start())
                {
                    return;
                }

                // Blocks the calling thread until the helper exits, so the exit code below is
                // final.
                elevation.WaitForExit();

                // Exit code 0 counts as success; any other code shows the saving error.
                if (elevation.ExitCode == 0)
                {
                    return;
                }

                SafeExecuter.ShowMessageBox(null,
                                Resources.ErrorSavingSettings,
                                Application.Current.MainWindow,
                                null);
            }
            catch (Exception ex)
            {
                // Start can throw, for example when the executable cannot be found; the exception
                // is logged and shown, not rethrown.
                Logger.Error(ex);
                SafeExecuter.ShowMessageBox(null, ex.ToString(), Application.Current.MainWindow, null);
            }
        }

        /// <summary>
        /// Escapes a value so that it stays a single quoted command line argument
        /// </summary>
        /// <param name="value">The value to escape</param>
        /// <returns>The escaped value</returns>
        private static string EscapeArgument(string value)
        {
            // Null and empty values are returned unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Every quote gets a backslash, and any backslashes right before it are doubled. For
            // example a\"b becomes a\\\"b, which still reads back as a\"b inside the surrounding
            // quotes.
            string escaped = Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
            // Trailing backslashes are doubled so they do not escape the closing quote added by
            // the format string; abc\ becomes abc\\.
            return Regex.Replace(escaped, "(\\\\+)$", "$1$1");
        }


        /// <summary>
        /// Encode plain text to Base64
        /// </summary>
        /// <param name="plainText">The plain text that needs to be Base64 encoded</param>
        /// <returns>The encoded string</returns>
        private static string Base64Encode(string plainText)
        {
            // Text goes to UTF-8 bytes and then to Base64; for example "pé" is bytes 70 C3 A9,
            // which encodes as "cMOp".
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
        }

        /// <summary>
        /// Clears the saved user name.
        /// </summary>
        public void ClearSavedUserName()
        {
            // Asks for confirmation and passes LogOutSpecific as the question's action, so the
            // clearing itself happens there.
            SafeExecuter.ShowQuestion(
                Resources.ApplicationTitle,
                Resources.ClearSavedUser,
                new Action(LogOutSpecific), null, SafeExecuter.QuestionOptions, null, null);
        }

        /// <summary>
        /// Perform initialisation.
        /// </summary>
        protected override void Initialise()
        {
            // Copies stored values into the screen's properties. The guarded setters only notify
            // and refresh IsSvInstallation when a value actually changes.
            SavedUserName = _userSessionSettings.Username;
            DisplayName = _userSessionSettings.DisplayName;
            SvServerAddress = _outputSettings.SvServerAddress;
            SvServerPort = _outputSettings.SvServerPort;
            SvUseSsl = _outputSettings.SvUseSsl;
            SvConnectionTimeout = _outputSettings.SvTimeout;
            HideOpenButton = _outputSettings.HideOpenButton;
            ShowLoggedInAs = _outputSettings.ShowLoggedInAs;
            AutomaticallySelectLastTemplate = _outputSettings.AutoSelectedLastTemplate;
            // SvUserName comes from the same session user name as SavedUserName.
            SvUserName = _userSessionSettings.Username;
            SvPassword = _userSessionSettings.Password;
        }

        /// <summary>
        /// Backing fields for the two generated controls; both stay null until
        /// LoadConnectorComponents runs.
        /// </summary>
        private ContentControl _content;
        private ContentControl _connectionContent;

        /// <summary>
        /// Set once a connector load has completed.
        /// </summary>
        private bool _loaded;

        /// <summary>
        /// Backing field of Connectors, publicly writable; assigning it directly raises no change
        /// notification.
        /// </summary>
        public IConnectors connectors;
        private XElement rootElement;

        /// <summary>
        /// Gets/sets whether the current user's permissions can be elevated
        /// </summary>
        public bool CanElevate
        {
            get { return _canElevate; }

            set
            {
                _canElevate = value;
                // Raises the change so views bound to CanElevate update.
                NotifyOfPropertyChange(() => CanElevate);
            }
        }

        /// <summary>
        /// Gets/sets whether the current elements are "enabled"
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                NotifyOfPropertyChange(() => IsEnabled);
            }
        }

        /// <summary>
        /// Gets/sets whether the Open! button should be visible
        /// </summary>
        public Visibility HideOpenButtonVisibility { get; set; }

        /// <summary>
        /// The SV server address
        /// </summary>
        public string SvServerAddress
        {
            get { return _svServerAddress; }

            set
            {
                // Assigning an equal value returns early, with no notification and no
                // IsSvInstallation refresh.
                if (_svServerAddress == value)
                {
                    return;
                }
                _svServerAddress = value;
                NotifyOfPropertyChange(() => SvServerAddress);
                // Executing the refresh command makes the view re-read IsSvInstallation after each
                // real change.
                _checkZallaLorVisibility.Execute(this);
            }
        }

        /// <summary>
        /// The SV server port
        /// </summary>
        public int SvServerPort
        {
            get { return _svServerPort; }

            set
            {
                if (_svServerPort == value)
                {
                    return;
                }
                _svServerPort = value;
                NotifyOfPropertyChange(() => SvServerPort);
                _checkZallaLorVisibility.Execute(this);
            }
        }

        /// <summary>
        /// Use SSL for SV
        /// </summary>
        public bool SvUseSsl
        {
            get { return _svUseSsl; }

            set
            {
                if (_svUseSsl == value)
                {
                    return;
                }
                _svUseSsl = value;
                NotifyOfPropertyChange(() => SvUseSsl);
                _checkZallaLorVisibility.Execute(this);
            }
        }

        /// <summary>
        /// The SV user name
        /// </summary>
        public string SvUserName
        {
            get { return _svUserName; }

            set
            {
                // No equality check, so every assignment raises the change.
                _svUserName = value;
                NotifyOfPropertyChange(() => SvUserName);
            }
        }

        /// <summary>
        /// The SV password
        /// </summary>
        public SecureString SvPassword
        {
            get { return _svPassword; }
            set
            {
                // The SecureString is kept as given, and every assignment notifies.
                _svPassword = value;
                NotifyOfPropertyChange(() => SvPassword);
            }
        }

        /// <summary>
        /// The timeout in milliseconds for unavailable server requests
        /// </summary>
        public int SvConnectionTimeout
        {
            get { return _svConnectionTimeout; }

            set
            {
                _svConnectionTimeout = value;
                NotifyOfPropertyChange(() => SvConnectionTimeout);
                _checkZallaLorVisibility.Execute(this);
            }
        }

        /// <summary>
        /// Hides the Open! button
        /// </summary>
        public bool HideOpenButton
        {
            get { return _hideOpenButton; }

            set
            {
                if (_hideOpenButton == value)
                {
                    return;
                }
                _hideOpenButton = value;
                NotifyOfPropertyChange(() => HideOpenButton);
                _checkZallaLorVisibility.Execute(this);
            }
        }

        /// <summary>
        /// Shows the logged in as details
        /// </summary>
        public bool ShowLoggedInAs
        {
            get { return _showLoggedInAs; }
            // Private setter, so only Initialise sets this value within the class.
            private set
            {
                _showLoggedInAs = value;
                NotifyOfPropertyChange(() => ShowLoggedInAs);
            }
        }

        /// <summary>
        /// The saved user name
        /// </summary>
        public string SavedUserName
        {
            get { return _savedUserName; }

            set
            {
                _savedUserName = value;
                NotifyOfPropertyChange(() => SavedUserName);
                // CanClearSavedUserName is derived from this value, so its change is raised here
                // too.
                NotifyOfPropertyChange(() => CanClearSavedUserName);
            }
        }

        /// <summary>
        /// Gets/sets whether the last selected template should be auto selected
        /// </summary>
        public bool AutomaticallySelectLastTemplate
        {
            get { return _automaticallySelectLastTemplate; }

            set
            {
                if (_automaticallySelectLastTemplate == value)
                {
                    return;
                }
                _automaticallySelectLastTemplate = value;
                NotifyOfPropertyChange(() => AutomaticallySelectLastTemplate);
                _checkZallaLorVisibility.Execute(this);
            }
        }

        /// <summary>
        /// when set
        /// </summary>
        public bool CanLogOut
        {
            // Reads the session settings directly, so LogOutSpecific must raise this change itself
            // after clearing the user name. A null settings object yields false.
            get { return string.IsNullOrWhiteSpace(_userSessionSettings?.Username) == false; }
        }

        /// <summary>
        /// when set
        /// </summary>
        public bool CanClearSavedUserName
        {
            // Following Caliburn.Micro's Can-prefix convention, this guards ClearSavedUserName and
            // is true for any non-blank saved name.
            get { return string.IsNullOrWhiteSpace(SavedUserName) == false; }
        }

        /// <summary>
        /// Captions are read from the resources on every get, so they follow the current resource
        /// culture.
        /// </summary>
        public string ServerAddressCaption
        {
            get { return Resources.ServerAddress; }
        }

        public string ServerUserNameCaption
        {
            get { return TelerikResources.ServerUserName; }
        }

        public string ServerPasswordCaption
        {
            get { return TelerikResources.ServerPassword; }
        }

        public string ServerPortCaption
        {
            get { return TelerikResources.ServerPort; }
        }

        public string ConnectionTimeoutCaption
        {
            get { return Resources.ConnectionTimeout; }
        }

        public string UseSslCaption
        {
            get { return TelerikResources.UseSSL; }
        }

        public string HideOpenButtonCaption
        {
            get { return Resources.HideOpenTemplateButton; }
        }

        public string CaptionElevate
        {
            get { return TelerikResources.Elevate; }
        }

        public string TooltipElevate
        {
            get { return TelerikResources.TooltipElevate; }
        }

        public string TooltipLogout
        {
            get { return TelerikResources.TooltipLogout; }
        }

        public string ClearSavedUserCaption
        {
            get { return Resources.ClearSavedUserNameButton; }
        }

        public string AutoSelectLastTemplateCaption
        {
            get { return Resources.AutomaticallySelectLastTemplate; }
        }

        public string ConnectorsCaption
        {
            get { return Localization.Resources.Window.TabConnectors; }
        }

        public string ConnectionsCaption
        {
            get { return Localization.Resources.Window.TabConnections; }
        }

        public string ConnectorsSettingsCaption
        {
            get { return Localization.Resources.Window.TabConnectorsSettings; }
        }

        /// <summary>
        /// Set by LoadConnectorComponents to the Connectors folder next to the executable.
        /// </summary>
        private string _connectorsPath;
        private bool _canElevate;
        private bool _isEnabled;
        private string _svServerAddress;
        private int _svServerPort;
        private bool _svUseSsl;
        private string _svUserName;
        private SecureString _svPassword;
        private int _svConnectionTimeout;
        private bool _hideOpenButton;
        private bool _showLoggedInAs;
        private string _savedUserName;
        private bool _automaticallySelectLastTemplate;
        /// <summary>
        /// Set only by a successful Elevate; never reset within this class.
        /// </summary>
        private bool _hasBeenElevated;

        /// <summary>
        /// Shared by all instances for logging exceptions caught in Elevate, DoSave and
        /// LogOutSpecific.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The connectors container the components are loaded through while LoadConnectorComponents runs.
        /// </summary>
        private IConnectorsContainer Controller { get; set; }

        /// <summary>
        /// The secure string's characters as a managed string (empty for none), for the elevation helper's
        /// command line.
        /// </summary>
        private static string ToPlainString(SecureString value)
        {
            // Converts by handing the SecureString to a NetworkCredential and reading back its
            // Password string.
            return value == null ? string.Empty : new System.Net.NetworkCredential(string.Empty, value).Password;
        }

        private void RefreshSvInstallation(object o)
        {
            // Only raises the change; IsSvInstallation is computed on read, so nothing is stored
            // here.
            NotifyOfPropertyChange(() => IsSvInstallation);
        }

        private void LogOutSpecific()
        {
            try
            {
                // Clears both the name and the display name, then saves and persists the session
                // right away instead of waiting for Save.
                _userSessionSettings.Username = null;
                _userSessionSettings.DisplayName = null;
                _userSessionSettings.Save();
                _userSessionPersistence.Persist(_userSessionSettings);
                // Clearing SavedUserName also raises CanClearSavedUserName. CanLogOut is raised on
                // the next line because it reads the session settings directly.
                SavedUserName = null;
                NotifyOfPropertyChange(() => CanLogOut);
            }
            catch (Exception ex)
            {
                // Failures while clearing or persisting are logged and shown; SavedUserName is
                // left as it was if the exception comes before it is cleared.
                Logger.Error(ex);
                SafeExecuter.ShowMessageBox(null, ex.ToString(), Application.Current.MainWindow, null);
            }
        }
    }
}
