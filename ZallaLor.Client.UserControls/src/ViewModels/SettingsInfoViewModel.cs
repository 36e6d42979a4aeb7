/*
 * Backs the information page of the settings screen: it shows the installation type, program
 * version, license status and release notes, and starts update checks against the license portal
 * or a local server. Initialise fills the version and type text from the info settings and may
 * switch a stand-alone setup to concurrent, and Save writes that choice back through the settings
 * object and its persistence. The update commands share IsBusy for progress display and route
 * every failure into a message box. The three IsXxxInstallation properties read and write one
 * shared installation type, so any change re-notifies all three.
 */
using System;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Caliburn.Micro;
using Microsoft.Win32;
using NLog;
using ZallaLor.Client.Common;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.LicensePortal;
using System.Reflection;
using System.IO;
using System.Windows.Interactivity;
using ZallaLor.Client.Ui.Common;
using Qualeto.Settings;
using Qualeto.Types;
using ZallaLor.WebService.Json.Dto;
using ServiceStack;
using Qualeto.CSCommon;
using Qualeto.CSCommon.Interfaces;
using Ubunye.Licensing.Types;
using Qualeto.CSCommon.Licensing;
using License = Ubunye.Licensing.Types.License;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class SettingsInfoViewModel : SettingsViewModelBase, IInfoScreen
    {
        #region MEMBER FIELDS

        /// <summary>
        /// Web service used to learn whether the server is reachable (IsFormConnected) and to read
        /// the product authorization for local update requests.
        /// </summary>
        private readonly IWebService _webService;
        /// <summary>
        /// Dialog view model filled with a server update response before the window manager shows
        /// it in CheckForSVUpdate.
        /// </summary>
        private readonly IUpdateAvailableScreen _updateAvailableScreen;
        /// <summary>
        /// Dialog view model filled with portal update information in CheckForUpdate; its
        /// AllowDownload flag is set just before it is shown.
        /// </summary>
        private readonly ICheckUpdateScreen _checkUpdateScreen;
        private readonly IWindowManager _windowManager;
        /// <summary>
        /// Replaced by both LoadLicenseFile and CheckLicenseStatus; License reads through it, so it
        /// is null until one of them succeeds.
        /// </summary>
        private IQualetoLicense _qualetoLicense;

        /// <summary>
        /// Source of the installation type and web service address, and target of the concurrent
        /// flag written in Save.
        /// </summary>
        private readonly IInfoSettings _infoSettings;

        /// <summary>
        /// Stores the info settings after Save has updated them in memory.
        /// </summary>
        private readonly IPersistence<IInfoSettings> _infoSettingsPersistence;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Cache for Salt; it stays null when the registry holds no value, so each read tries the
        /// registry again.
        /// </summary>
        private static string _salt;

        /// <summary>
        /// Reads the "Salt" value from the 64-bit view of the current user's registry hive at the
        /// given subkey path and caches the first non-empty result. A missing key or value gives
        /// null through the null-conditional calls instead of an exception.
        /// </summary>
        private static string Salt
        {
            get
            {
                if (!string.IsNullOrEmpty(_salt))
                    return _salt;

                using (RegistryKey registryKey =
                           RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64)
                               .OpenSubKey(@"Software\Wow6432Node\Microsoft\Microsoft SQL Server Native Client 11.0"))
                {
                    _salt = registryKey?.GetValue("Salt")?.ToString();
                }

                return _salt;
            }
        }

        #endregion

        public ICommand OpenLicenseManagerCommand { get; }

        /// <summary>
        /// Builds a new brush from the current theme color on every read, so a theme change shows
        /// on the next binding refresh.
        /// </summary>
        public SolidColorBrush ThemeColor => BrushFactory.CreateBrush(ThemeColorSource.GetThemeColor());

        /// <summary>
        /// Placeholder texts shown until Initialise replaces the version and, for a known type, the
        /// installation text.
        /// </summary>
        public SettingsInfoViewModel()
        {
            InstallationType = "Unknown";
            VersionString = "100.0.0";
        }

        /// <summary>
        /// True when the Windows identity of the current process is in the built-in Administrators
        /// role; the identity is disposed after the check.
        /// </summary>
        private static bool IsAdministrator()
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
        }

        private bool _isEnabled;

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                _isEnabled = value;
                NotifyOfPropertyChange(() => IsEnabled);
            }
        }

        /// <summary>
        /// Takes the license object from the IoC container and maps its status to display text. The
        /// "as" cast gives null when the registered object is not a QualetoLicense; the License
        /// change is raised before that test so bindings clear in that case too. A null License
        /// makes the switch value null, which falls to "Status: Unknown".
        /// </summary>
        private void CheckLicenseStatus()
        {
            _qualetoLicense = IoC.Get<IQualetoLicense>() as QualetoLicense;

            NotifyOfPropertyChange(nameof(License));

            if (_qualetoLicense == null) return;

            switch (_qualetoLicense.License?.CheckStatus())
            {
                case Ubunye.Licensing.Types.LicenseStatus.Valid:
                    LicenseStatus = "Status: Valid";
                    break;
                case Ubunye.Licensing.Types.LicenseStatus.Invalid:
                    LicenseStatus = "Status: Invalid";
                    break;
                case Ubunye.Licensing.Types.LicenseStatus.Expired:
                    LicenseStatus = "Status: Expired";
                    break;
                case Ubunye.Licensing.Types.LicenseStatus.NotFound:
                    LicenseStatus = "Status: Not Found";
                    break;
                case Ubunye.Licensing.Types.LicenseStatus.NotActivated:
                    LicenseStatus = "Status: Not Activated";
                    break;
                default:
                    LicenseStatus = "Status: Unknown";
                    break;
            }
        }

        /// <summary>
        /// Opens a new modal license manager window for each call; Dialog_Closed reads the license
        /// status again once it closes, so changes made in the dialog show on this page.
        /// </summary>
        private void OpenLicenseManager(object o)
        {
            LicenseManagerWindow dialog = new LicenseManagerWindow();

            dialog.Closed += Dialog_Closed;

            dialog.ShowDialog();
        }

        private void Dialog_Closed(object sender, EventArgs e)
        {
            CheckLicenseStatus();
        }

        /// <summary>
        /// Loads the license through LicenseLoader. The loader is called whether or not the license
        /// file exists, but the License change is only raised when the file is present.
        /// </summary>
        private void LoadLicenseFile()
        {
            try
            {
                if (!File.Exists(QualetoConstants.QualetoLicenseFileName))
                {
                    _qualetoLicense = LicenseLoader.LoadLicense(false);
                    return;
                }

                _qualetoLicense = LicenseLoader.LoadLicense(false);

                NotifyOfPropertyChange(nameof(License));
            }
            catch (PrincipalServerDownException)
            {
                ScannerMessageBox.Show(this,
                    "Cannot read license information. \r \r" +
                    "Please verify your network connection. \r " +
                    "If you are connected to the VPN your network connection is restricted for that reason. \r" +
                    "Please leave the VPN and start the Configuration Client again.");
            }
            catch (Exception ex)
            {
                ScannerMessageBox.Show(this, ex.ProcessException());
            }
        }

        /// <summary>
        /// Null when no license object has been loaded or the loaded object holds no license.
        /// </summary>
        public License License => _qualetoLicense?.License;

        private License _license;

        public Ubunye.Licensing.Types.LicenseStatus? QualetoLicenseStatus { get; set; }

        /// <summary>
        /// Returns an empty array on every call, so the hash does not vary with anything on this
        /// page.
        /// </summary>
        protected override byte[] GetSettingsHash()
        {
            return new byte[0];
        }

        /// <summary>
        /// The concurrent flag has to be copied into UseAsJack before Save and Persist, otherwise
        /// the stored settings keep the old value.
        /// </summary>
        protected override void Save()
        {
            _infoSettings.UseAsJack = IsConcurrentInstallation;

            _infoSettings.Save();
            _infoSettingsPersistence.Persist(_infoSettings);
        }

        #region QUALETO

        /// <summary>
        /// Fills the display values and decides whether the installation runs concurrently.
        /// InstallationType is set first, so it shows the type as read before any switch made
        /// below.
        /// </summary>
        protected override void Initialise()
        {
            SetInstallationType();

            VersionString = Assembly.GetExecutingAssembly()
                ?.GetName()
                .Version.ToString();

            // A null identity and a true identity both allow the switch to concurrent; only an
            // explicit false blocks it. Example: identity true, type Standalone and TestSettings
            // true gives concurrent; identity false never does.
            bool? updateIdentity = ApplicationInstallationType.GetUpdateIdentity();

            if (updateIdentity != null)
            {
                if (updateIdentity.Value && InstallationTypeExtensions.GetInstallationType(_infoSettings) == CapturePackType.Standalone && TestSettings())
                    IsConcurrentInstallation = true;
            }
            else if (InstallationTypeExtensions.GetInstallationType(_infoSettings) == CapturePackType.Standalone && TestSettings())
                IsConcurrentInstallation = true;

            // The static base URL is only replaced when an address is configured, so an empty
            // address keeps any earlier value.
            ServerAddress = WebServiceHelper.GetWebServiceString(_infoSettings);

            if (!string.IsNullOrEmpty(ServerAddress))
            {
                UrlHelper.WebServiceBaseUrl = ServerAddress;
            }
        }

        /// <summary>
        /// Concurrent and ZALLALOR share one caption; any other type returns early and keeps the
        /// current text, by default "Unknown".
        /// </summary>
        private void SetInstallationType()
        {
            switch (InstallationTypeExtensions.GetInstallationType(_infoSettings))
            {
                case CapturePackType.Standalone:
                    InstallationType = "Stand-Alone Installation";
                    break;

                case CapturePackType.Concurrent:
                case CapturePackType.ZALLALOR:
                    InstallationType = "Capture Client Installation";
                    break;

                case CapturePackType.ThirdParty:
                    InstallationType = "Third-Party Jack Installation";
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Fetches the portal's update information for the given version and shows its creation
        /// date in "MM / dd / yyyy" form along with its release notes. A null response sets both to
        /// null. Because the method is async void, callers cannot await it, and errors only reach
        /// the user through the message box.
        /// </summary>
        private async void GetCurrentVersionInfo(string appVersion)
        {
            try
            {
                IsBusy = true;

                var releaseNote = await PortalApi.GetSoftwareUpdateInformationAsync(appVersion);

                ReleasedDateString = releaseNote?.Created.ToString("MM / dd / yyyy");

                CurrentReleaseNotes = releaseNote?.ReleaseNotes;
            }
            catch (Exception ex)
            {
                IsBusy = false;

                ScannerMessageBox.Show(Application.Current.MainWindow, ex.ProcessException());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks the portal for the newest release (no version passed) and opens the check-update
        /// dialog only when that release is newer than the running product. An empty InstallInfo
        /// becomes an exception carrying the connection-failed text, which the general catch shows.
        /// IsBusy is cleared on every path by the finally block.
        /// </summary>
        public async void CheckForUpdate()
        {
            var client = WebServiceHelper.GetServiceStackWebServiceWithoutTimeout();
            client.Timeout = TimeSpan.FromSeconds(5);

            IsBusy = true;

            try
            {
                Ubunye.Licensing.Types.SoftwareUpdateInformation response = null;

                response = await PortalApi.GetSoftwareUpdateInformationAsync(null);

                if (string.IsNullOrEmpty(response?.InstallInfo))
                    throw new Exception(Application.Current.MainWindow.FindResource("IDS_Message_ConnectionFailed")
                        .ToString());

                if (!CheckVersion(response.SoftwareVersion))
                {
                    IsBusy = false;

                    ScannerMessageBox.Show(Application.Current.MainWindow,
                        Application.Current.MainWindow?.FindResource("IDS_Client_Is_Updated")?.ToString());

                    return;
                }

                IsBusy = false;

                // Set to true first and only withdrawn for the ZALLALOR type when the server
                // cannot be reached, so the dialog still opens but reports no update.
                _checkUpdateScreen.AllowDownload = true;

                // For the ZALLALOR type the server is probed once if nothing is known yet;
                // download stays allowed for every other type.
                if (InstallationTypeExtensions.GetInstallationType(_infoSettings) == CapturePackType.ZALLALOR)
                {
                    if (_webService.ServerInformation == null)
                        await _webService.CheckWebServiceIsRunning(false);

                    if (!_webService.IsFormConnected)
                    {
                        _checkUpdateScreen.AllowDownload = false;
                    }
                }

                _checkUpdateScreen.UpdateInformation = response;

                _windowManager.ShowDialog(_checkUpdateScreen);
            }
            catch (WebServiceException ex)
            {
                IsBusy = false;
                Logger.Error(ex.ProcessException());

                ScannerMessageBox.Show(Application.Current.MainWindow,
                    $"{Application.Current.MainWindow?.FindResource("IDS_Message_ConnectionFailed")}: {ex.ProcessException()}");
            }
            catch (Exception ex)
            {
                IsBusy = false;

                Logger.Error(ex.ProcessException());

                ScannerMessageBox.Show(Application.Current.MainWindow, ex.ProcessException());
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Asks for a desktop update through the local server. The Standalone, Concurrent and
        /// ZALLALOR types throw the web-service-failed text straight away, so only ThirdParty sends
        /// a request. Any other type leaves the response null and ends in the connection-failed
        /// exception. The dialog only opens when the response has a URL and a newer DesktopVersion.
        /// </summary>
        public async void CheckForSVUpdate()
        {
            var client = WebServiceHelper.GetServiceStackWebServiceWithoutTimeout();
            client.Timeout = TimeSpan.FromSeconds(5);

            IsBusy = true;

            try
            {
                JsonCapturePackUpdateResponse softwareUpdateResponse = null;

                switch (InstallationTypeExtensions.GetInstallationType(_infoSettings))
                {
                    case CapturePackType.Standalone:
                        throw new Exception(
                            Application.Current?.MainWindow.FindResource("IDS_Message_WebserviceFailed").ToString());

                    case CapturePackType.Concurrent:
                    case CapturePackType.ZALLALOR:
                        throw new Exception(
                            Application.Current?.MainWindow.FindResource("IDS_Message_WebserviceFailed").ToString());

                    case CapturePackType.ThirdParty:
                        softwareUpdateResponse = await UpdateLocalServerAsync(client);
                        break;

                    default:
                        break;
                }

                // UpdateLocalServerAsync returns null after showing its own "no update available"
                // message, and that null also reaches this exception, so the user then gets the
                // connection-failed message as well.
                if (string.IsNullOrEmpty(softwareUpdateResponse?.Url))
                    throw new Exception(Application.Current.MainWindow.FindResource("IDS_Message_ConnectionFailed")
                        .ToString());

                if (!CheckVersion(softwareUpdateResponse.DesktopVersion))
                {
                    ScannerMessageBox.Show(Application.Current.MainWindow,
                        Application.Current.MainWindow?.FindResource("IDS_Client_Is_Updated")?.ToString());

                    return;
                }

                IsBusy = false;

                _updateAvailableScreen.UpdateInformation = softwareUpdateResponse;

                _windowManager.ShowDialog(_updateAvailableScreen);
            }
            catch (WebServiceException ex)
            {
                IsBusy = false;
                Logger.Error(ex.ProcessException());

                ScannerMessageBox.Show(Application.Current.MainWindow,
                    Application.Current.MainWindow?.FindResource("IDS_Message_ConnectionFailed") + " " +
                    ex.ProcessException());
            }
            catch (Exception ex)
            {
                IsBusy = false;

                Logger.Error(ex.ProcessException());

                ScannerMessageBox.Show(Application.Current.MainWindow, ex.ProcessException());
            }
            finally
            {
                IsBusy = false;
            }
        }
        #endregion

        #region OLD

        /// <summary>
        /// Probes the server if no server information is cached, then requests the latest version
        /// using the server's product authorization. Returns null after showing a message when the
        /// server is not connected, and throws when the authorization is empty.
        /// </summary>
        private async Task<JsonCapturePackUpdateResponse> UpdateLocalServerAsync(IRestClientAsync client)
        {
            if (_webService.ServerInformation == null)
                await _webService.CheckWebServiceIsRunning(false);

            if (!_webService.IsFormConnected)
            {
                ScannerMessageBox.Show(Application.Current.MainWindow,
                    Application.Current.MainWindow?.FindResource("IDS_No_Update_Available").ToString());
                return null;
            }

            string authToken = _webService.ServerInformation.ReadProductAuthorization();
            if (string.IsNullOrEmpty(authToken))
                throw new Exception(
                    Application.Current.MainWindow.FindResource("IDS_Message_NoProductAuthorization")
                        .ToString());
            // The authorization token is the first segment of the request path, and
            // product-version is sent empty.
            string url = $"{authToken}/api/versions/latest?product-version=";
            JsonCapturePackUpdateResponse response =
                await client.GetAsync<JsonCapturePackUpdateResponse>(url);
            return response;
        }

        /// <summary>
        /// True only when the remote version is strictly greater than the product version. Example:
        /// "2.1.0" against 2.0.5 gives a compare value of 1, so true; equal versions give 0, so
        /// false. A missing component counts as lower, so "2.1" is less than "2.1.0". Version.Parse
        /// throws on null or malformed text, and the callers' catch blocks show that as an error.
        /// </summary>
        private static bool CheckVersion(string version)
        {
            Version remoteVersion = Version.Parse(version);
            Version localVersion = Helpers.ApplicationVersion.ProductVersion;
            int compareValue = remoteVersion.CompareTo(localVersion);

            return compareValue > 0;
        }
        #endregion

        private bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                // Repeated sets to the same value are common in the update methods (catch plus
                // finally); the guard stops them from raising extra notifications.
                if (_isBusy == value) return;
                _isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
            }
        }

        private string _installationType;

        public string InstallationType
        {
            get => _installationType;
            set
            {
                _installationType = value;
                NotifyOfPropertyChange(() => InstallationType);
            }
        }

        private string _versionString;

        public string VersionString
        {
            get => _versionString;
            set
            {
                _versionString = value;
                NotifyOfPropertyChange(() => VersionString);
            }
        }

        private string _licenseStatus;

        public string LicenseStatus
        {
            get => _licenseStatus;
            set
            {
                _licenseStatus = value;
                NotifyOfPropertyChange(() => LicenseStatus);
            }
        }

        /// <summary>
        /// The getter reads the type from _infoSettings, but the setter writes through the
        /// extension without that object. A false value changes nothing but still notifies all
        /// three flags so bound controls read their state again.
        /// </summary>
        public bool IsStandAloneInstallation
        {
            get => InstallationTypeExtensions.GetInstallationType(_infoSettings) ==
                   CapturePackType.Standalone;
            set
            {
                if (value)
                    InstallationTypeExtensions.SetInstallationType(CapturePackType.Standalone);

                NotifyOfPropertyChange(() => IsZallaLorInstallation);
                NotifyOfPropertyChange(() => IsStandAloneInstallation);
                NotifyOfPropertyChange(() => IsConcurrentInstallation);
            }
        }

        /// <summary>
        /// Same pattern as IsStandAloneInstallation, for the ZALLALOR type.
        /// </summary>
        public bool IsZallaLorInstallation
        {
            get => InstallationTypeExtensions.GetInstallationType(_infoSettings) ==
                   CapturePackType.ZALLALOR;
            set
            {
                if (value)
                    InstallationTypeExtensions.SetInstallationType(CapturePackType.ZALLALOR);

                NotifyOfPropertyChange(() => IsZallaLorInstallation);
                NotifyOfPropertyChange(() => IsStandAloneInstallation);
                NotifyOfPropertyChange(() => IsConcurrentInstallation);
            }
        }

        /// <summary>
        /// Same pattern, for the Concurrent type; Initialise sets this flag, and Save copies it
        /// into the settings.
        /// </summary>
        public bool IsConcurrentInstallation
        {
            get => InstallationTypeExtensions.GetInstallationType(_infoSettings) ==
                   CapturePackType.Concurrent;
            set
            {
                if (value)
                    InstallationTypeExtensions.SetInstallationType(CapturePackType.Concurrent);

                NotifyOfPropertyChange(() => IsZallaLorInstallation);
                NotifyOfPropertyChange(() => IsStandAloneInstallation);
                NotifyOfPropertyChange(() => IsConcurrentInstallation);
            }
        }

        private string _serverAddress;

        public string ServerAddress
        {
            get => _serverAddress;
            set
            {
                _serverAddress = value;
                NotifyOfPropertyChange(() => ServerAddress);
            }
        }

        /// <summary>
        /// True only when the update identity is explicitly false; a null identity counts as not
        /// all-users.
        /// </summary>
        public bool IsAllUsersInstallation
        {
            get
            {
                bool? updateIdentity = ApplicationInstallationType.GetUpdateIdentity();

                return updateIdentity.HasValue && !updateIdentity.Value;
            }
        }

        private string _releasedDateString;

        public string ReleasedDateString
        {
            get => _releasedDateString;
            set
            {
                _releasedDateString = value;
                NotifyOfPropertyChange(() => ReleasedDateString);
            }
        }

        private string _currentReleaseNotes;

        public string CurrentReleaseNotes
        {
            get => _currentReleaseNotes;
            set
            {
                _currentReleaseNotes = value;
                NotifyOfPropertyChange(() => CurrentReleaseNotes);
            }
        }

        #region CONSTANTS

        /// <summary>
        /// Translated on each read; this caption and CheckUpdateCaption use the same resource key.
        /// </summary>
        public string CheckSVUpdateCaption => "IDS_Check_For_Update".TranslateFormatted();
        public string CheckUpdateCaption => "IDS_Check_For_Update".TranslateFormatted();
        public string CheckUpdateTooltip => "IDS_Check_For_Update_Tooltip".TranslateFormatted();

        public string CheckingUpdateCaption => "IDS_Checking_Updates".TranslateFormatted();

        public string AdministratorCaption => "IDS_IsRunnedAsAdmin".TranslateFormatted();
        public string LicenseCaption => "IDS_License".TranslateFormatted();
        public string LicenseManagerCaption => "IDS_Open_License_Manager".TranslateFormatted();

        public string StandaloneLicenseStatusCaption => "IDS_License_Status".TranslateFormatted();

        public string UseZallaLorCaption => "IDS_UseZallaLor".TranslateFormatted();
        public string ConcurrentCaption => "IDS_ClientCaptureClient".TranslateFormatted();

        public string StandaloneCaption => "IDS_ClientThirdPartyStandAlone".TranslateFormatted();

        public string LicenseServerCaption => "IDS_Message_LicenseServer".TranslateFormatted();

        public string UserNameCaption => "IDS_User_Name".TranslateFormatted();
        public string PasswordCaption => "IDS_Password".TranslateFormatted();
        public string TestSettingsCaption => "IDS_Test_Settings".TranslateFormatted();

        public string CurrentVersionCaption => "IDS_CurrentVersion".TranslateFormatted();
        public string ReleasedDateCaption => "IDS_ReleasedDate".TranslateFormatted();
        public string WhatsNew => "IDS_WhatsNewVersion".TranslateFormatted();
        #endregion
    }
}
