/*
 * Holds the client's fixed values (product names, registry value names, feature and license names,
 * settings format versions) and builds the folder and settings file paths the client uses.
 * Per-user paths hang off ClientDataFolder under roaming AppData, and shared paths hang off
 * AllUsersDataFolder under common application data. Most path getters compute their path once into
 * a private static field and return the cached string after that; a few also create the folder on
 * first read. ServerSettingsFileName and OutputSettingsFileName ask
 * RegistryHelpers.IsAllUserInstall which of the two roots to use. ResetServerSettingsFileName
 * clears the cached server path so the next read computes it again.
 */
#region Using statements

using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;

#endregion

namespace ZallaLor.Client.Common
{
    public class Constants
    {
        public const Int32 BlackColorKey = 0;

        public const Int32 ThisVersion = 9;

        public const string SvProductName = "Qualeto";

        public const string ClientProductName = "Qualeto Capture";

        public const string VersionToken = "Version";

        public const string InstallationTypeToken = "Installation Type";

        public const string PhoneHomeFrequencyToken = "Phone Home Frequency";

        public const string PhoneHomeGracePeriodToken = "Phone Home Grace Period";

        public const string InstallationFolderToken = "Installation Folder";

        public const string PrinterUploadApplicationToken = "Printer Upload Application";

        public const string PrinterDriverInstalledToken = "Printer Driver Installed";

        public const string ShellExtensionInstalledToken = "Shell Extension Installed";

        public const string OutlookPluginInstalledToken = "Outlook Plugin Installed";

        public const string AllUsersInstalledToken = "Installed for all users";

        public const string PrinterName = "Qualeto Printer";

        /// <summary>
        /// Holds the same text as ClientRegistrationCodeToken. Because it is static readonly rather
        /// than const, callers read it at run time instead of having the value copied into them
        /// when they are compiled.
        /// </summary>
        public static readonly string ClientCodeToken = "Client Registration Code";

        /// <summary>
        /// Value name under the client key that RegistryHelpers.GetRegistrationCode and
        /// SetClientRegistrationCode read and write. The stored value is the Base64 output of
        /// Crypto.EncryptStringAes: a length-prefixed IV followed by the AES ciphertext.
        /// </summary>
        public const string ClientRegistrationCodeToken = "Client Registration Code";

        /// <summary>
        /// Also the key that RegistryHelpers.Salt opens under HKLM, where it spells the same path
        /// as a literal. Changing this value does not move the salt lookup.
        /// </summary>
        public static readonly string ClientRegistryRootPath = @"SOFTWARE\ZallaLor\Qualeto";

        /// <summary>
        /// Resolves to SOFTWARE\ZallaLor\Qualeto\Qualeto Client. Callers open it under HKLM or HKCU
        /// depending on the install type.
        /// </summary>
        public static readonly string ClientRegistryKeyPath = ClientRegistryRootPath + @"\Qualeto Client";

        public const string ShellFeature = "Shell";

        public const string OutlookFeature = "Outlook";

        public const string PrinterFeature = "Printer";

        public const string DesktopFeature = "Desktop";

        public const string AllUsersInstallFeature = "AllUserInstall";

        public const string StandAloneFeature = "StandAloneInstall";

        public const string ZallaLorFeature = "ZallaLorFeatureInstall";

        public const string IsAllUsersToken = "IsAllUsers";

        public const string ConnectorFeature = "Connector";

        public const string ConcurrentLicense = "Concurrent";

        public const string StandAloneLicense = "StandAlone";

        public static readonly String DefaultTemplateName = "All Pages";

        /// <summary>
        /// Key the settings use to encrypt stored expressions and credentials (a placeholder; the real key is not
        /// in the code).
        /// </summary>
        public const string SecretKey = "SECRET_KEY_PLACEHOLDER";

        /// <summary>
        /// Format versions ("ver" attribute) of the settings files that do not carry their own.
        /// </summary>
        public static class InfoSettings
        {
            public const string CurrentVersion = "1.0";
        }

        public static class ConcurrentSessionSettings
        {
            public const string CurrentVersion = "1.0";
        }

        public static class ExpressionStore
        {
            public const string CurrentVersion = "1.0";
        }

        public static class QualetoTemplatesSettings
        {
            public const string CurrentVersion = "1.0";
        }




        /// <summary>
        /// Each backing field caches its path once computed. Null or empty means not yet computed,
        /// so the getter builds it on the next read. The fields are static and unlocked, so two
        /// threads doing a first read at the same time may each compute and store the value.
        /// </summary>
        private static string _svSignaturesFolder;

        private static string _signatureFileName;

        private static string _initialsFileName;

        private static string _stampFileName;

        private static string _clientDataFolder;

        private static string _allUsersDataFolder;

        private static string _svSettingsFolder;

        private static string _serverSettingsFileName;

        private static string _capturePackSettingsFileName;

        private static string _inputSettingsFileName;

        private static string _outputSettingsFileName;

        private static string _qualetoTemplatesSettingsFileName;

        private static string _qualetoLanguageSettingFileName;

        private static string  _qualetoThemeSettingFileName;

        private static string _qualetoLoggingSettingFileName;

        private static string _infoSettingsFileName;

        private static string _profilesSettingsFileName;

        private static string _ubunyeEngineSettingsFileName;

        private static string _desktopClientDefaultLayoutFileName;

        private static string _desktopClientLayoutFileName;

        private static string _userSessionSettingsFileName;

        private static string _concurrentSessionSettingsFileName;

        private static string _expressionStoreFileName;

        private static string _configureWindowSettingsFileName;

        private static string _sendToWindowSettingsFileName;

        /// <summary>
        /// Returns the AssemblyName version of the process entry assembly. It returns null when
        /// there is no managed entry assembly, for example when the code is hosted from unmanaged
        /// code.
        /// </summary>
        public static Version CurrentVersion
        {
            get
            {
                var versionInfo = Assembly.GetEntryAssembly();

                return versionInfo == null ? null : versionInfo.GetName().Version;
            }
        }

        public static string GetVersionString( FileVersionInfo versionInfo )
        {
            return versionInfo.FileVersion.Replace( ".", "" ).Replace( "-dev", "" );
        }

        /// <summary>
        /// Creates ClientDataFolder\Signatures the first time it is read. After that the cached
        /// path is returned without checking, so a folder deleted later is not recreated by this
        /// getter.
        /// </summary>
        public static string SvSignaturesFolder
        {
            get
            {
                if ( !String.IsNullOrEmpty( _svSignaturesFolder ) ) { return _svSignaturesFolder; }
                _svSignaturesFolder = Path.Combine( ClientDataFolder, "Signatures" );
                if ( !Directory.Exists( _svSignaturesFolder ) ) { Directory.CreateDirectory( _svSignaturesFolder ); }
                return _svSignaturesFolder;
            }
        }

        /// <summary>
        /// Lives under TempFolder, which no getter creates. Code that writes the image must make
        /// sure ClientDataFolder\Temp exists first.
        /// </summary>
        public static string SignatureFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _signatureFileName ) ) { _signatureFileName = Path.Combine( TempFolder, "Signature.jpg" ); }
                return _signatureFileName;
            }
        }

        public static string InitialsFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _initialsFileName ) ) { _initialsFileName = Path.Combine( TempFolder, "Initials.jpg" ); }
                return _initialsFileName;
            }
        }

        public static string StampFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _stampFileName ) ) { _stampFileName = Path.Combine( TempFolder, "Stamp.jpg" ); }
                return _stampFileName;
            }
        }

        /// <summary>
        /// Not cached and not created. It points to "SV Qualeto" under the system temp path, which
        /// is a different place from the TempFolder property under ClientDataFolder.
        /// </summary>
        public static string GetTempFolder()
        {
            return Path.Combine( Path.GetTempPath(), "SV Qualeto" );
        }

        /// <summary>
        /// Root for all per-user data, built from roaming ApplicationData. It is created on first
        /// read, and that read also fills the cache, so reading this property is enough to
        /// guarantee the folder exists.
        /// </summary>
        public static string ClientDataFolder
        {
            get
            {
                if ( !String.IsNullOrEmpty( _clientDataFolder ) ) { return _clientDataFolder; }
                _clientDataFolder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.ApplicationData ), "ZallaLor Qualeto Capture (beta)" );
                if ( !Directory.Exists( _clientDataFolder ) ) { Directory.CreateDirectory( _clientDataFolder ); }
                return _clientDataFolder;
            }
        }

        public static string AllUsersDataFolder
        {
            get
            {
                if ( !String.IsNullOrEmpty( _allUsersDataFolder ) ) { return _allUsersDataFolder; }
                // Uses CommonApplicationData, which is shared by all users of the machine.
                // Creating the folder there can fail with an access exception when the process
                // lacks write rights.
                _allUsersDataFolder = Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData ), "ZallaLor Qualeto Capture (beta)" );
                if ( !Directory.Exists( _allUsersDataFolder ) ) { Directory.CreateDirectory( _allUsersDataFolder ); }
                return _allUsersDataFolder;
            }
        }

        /// <summary>
        /// Unlike the cached getters above, this one and the ones that follow recompute the path on
        /// every read and never create the folder.
        /// </summary>
        public static string CacheFolder
        {
            get { return Path.Combine( ClientDataFolder, "LocalCache" ); }
        }

        public static string TemplateCacheFolder
        {
            get { return Path.Combine( CacheFolder, "TemplateCache" ); }
        }

        public static string OutlookAddinFolder
        {
            get { return Path.Combine( ClientDataFolder, "Addin" ); }
        }

        public static string PrintSpoolFolder
        {
            get { return Path.Combine( ClientDataFolder, "Print Spool" ); }
        }

        public static string TwainFolder
        {
            get { return Path.Combine( ClientDataFolder, "Twain" ); }
        }

        public static string CameraFolder
        {
            get { return Path.Combine( ClientDataFolder, "Camera" ); }
        }

        public static string TempFolder
        {
            get { return Path.Combine( ClientDataFolder, "Temp" ); }
        }

        public static string ImageProcessingFolder
        {
            get { return Path.Combine( ClientDataFolder, "ImageProcessing" ); }
        }

        /// <summary>
        /// Creates ClientDataFolder\Settings. ServerSettingsFileName and OutputSettingsFileName
        /// build their own "Settings" path instead of using this property, so reading them does not
        /// create any folder.
        /// </summary>
        public static string SvSettingsFolder
        {
            get
            {
                if ( !String.IsNullOrEmpty( _svSettingsFolder ) ) { return _svSettingsFolder; }
                _svSettingsFolder = Path.Combine( ClientDataFolder, "Settings" );
                if ( !Directory.Exists( _svSettingsFolder ) ) { Directory.CreateDirectory( _svSettingsFolder ); }
                return _svSettingsFolder;
            }
        }

        /// <summary>
        /// Picks the root from the registry on first read. If IsAllUserInstall returns true, the
        /// path is AllUsersDataFolder\Settings\Server.config. If it returns false or null, the path
        /// is ClientDataFolder\Settings\Server.config. The choice is then cached until
        /// ResetServerSettingsFileName runs.
        /// </summary>
        public static string ServerSettingsFileName
        {
            get
            {
                if ( !String.IsNullOrEmpty( _serverSettingsFileName ) ) { return _serverSettingsFileName; }
                bool? isAllUser = RegistryHelpers.IsAllUserInstall();
                _serverSettingsFileName = Path.Combine( Path.Combine( ( isAllUser != null && isAllUser.Value ) ? AllUsersDataFolder : ClientDataFolder, "Settings" ), "Server.config" );
                return _serverSettingsFileName;
            }
        }

        /// <summary>
        /// Shares its cache with ServerSettingsFileName. If a path is already cached, the isAllUser
        /// argument has no effect, so callers wanting a different root must call
        /// ResetServerSettingsFileName first.
        /// </summary>
        public static string GetServerSettingsFileName( bool isAllUser )
        {
            if ( !String.IsNullOrEmpty( _serverSettingsFileName ) ) { return _serverSettingsFileName; }
            _serverSettingsFileName = Path.Combine( Path.Combine( isAllUser ? AllUsersDataFolder : ClientDataFolder, "Settings" ), "Server.config" );
            return _serverSettingsFileName;
        }

        // this is called to reset the server file for customer interaction after the server has been updatd
        public static void ResetServerSettingsFileName()
        {
            // An empty string counts as not computed. The next read of ServerSettingsFileName or
            // GetServerSettingsFileName therefore builds the path again, consulting the registry
            // or the argument.
            _serverSettingsFileName = string.Empty;
        }

            /// <summary>
            /// Unlike the server and output files, this file and the other settings files below sit
            /// directly in ClientDataFolder, not in a Settings subfolder. They stay per-user
            /// whatever the install type.
            /// </summary>
            public static string CapturePackSettingsFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _capturePackSettingsFileName ) ) { _capturePackSettingsFileName = Path.Combine( ClientDataFolder, "CapturePack.config" ); }
                return _capturePackSettingsFileName;
            }
        }

        public static string InputSettingsFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _inputSettingsFileName ) ) { _inputSettingsFileName = Path.Combine( ClientDataFolder, "Input.config" ); }
                return _inputSettingsFileName;
            }
        }

        /// <summary>
        /// Same root selection as ServerSettingsFileName, using All Users when IsAllUserInstall is
        /// true and per-user otherwise. No reset method exists for this cache, so the first choice
        /// holds for the rest of the process.
        /// </summary>
        public static string OutputSettingsFileName
        {
            get
            {
            if ( !String.IsNullOrEmpty( _outputSettingsFileName ) ) { return _outputSettingsFileName; }
                var isAllUser = RegistryHelpers.IsAllUserInstall();
                
                _outputSettingsFileName = Path.Combine( Path.Combine( ( isAllUser != null && isAllUser.Value) ? AllUsersDataFolder : ClientDataFolder, "Settings" ), "Output.config" );
                return _outputSettingsFileName;
            }
        }

        public static string QualetoTemplatesSettingsFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _qualetoTemplatesSettingsFileName ) ) { _qualetoTemplatesSettingsFileName = Path.Combine( ClientDataFolder, "Templates.config" ); }
                return _qualetoTemplatesSettingsFileName;
            }
        }

        public static string QualetoLanguageSettingFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _qualetoLanguageSettingFileName ) ) { _qualetoLanguageSettingFileName = Path.Combine( ClientDataFolder, "Language.config" ); }
                return _qualetoLanguageSettingFileName;
            }
        }

        public static string QualetoThemeSettingFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _qualetoThemeSettingFileName ) ) { _qualetoThemeSettingFileName = Path.Combine( ClientDataFolder, "Theme.config" ); }
                return _qualetoThemeSettingFileName;
            }
        }

        public static string QualetoLoggingSettingFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _qualetoLoggingSettingFileName ) ) { _qualetoLoggingSettingFileName = Path.Combine( ClientDataFolder, "Logging.config" ); }
                return _qualetoLoggingSettingFileName;
            }
        }

        public static string InfoSettingsFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _infoSettingsFileName ) ) { _infoSettingsFileName = Path.Combine( ClientDataFolder, "Info.config" ); }
                return _infoSettingsFileName;
            }
        }

        public static string ProfilesSettingsFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _profilesSettingsFileName ) ) { _profilesSettingsFileName = Path.Combine( ClientDataFolder, "Profiles.config" ); }
                return _profilesSettingsFileName;
            }
        }

        public static string UbunyeEngineSettingsFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _ubunyeEngineSettingsFileName ) ) { _ubunyeEngineSettingsFileName = Path.Combine( ClientDataFolder, "UbunyeEngine.config" ); }
                return _ubunyeEngineSettingsFileName;
            }
        }

        public static string DesktopClientDefaultLayoutFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _desktopClientDefaultLayoutFileName ) ) { _desktopClientDefaultLayoutFileName = Path.Combine( ClientDataFolder, "DefaultLayout.config" ); }
                return _desktopClientDefaultLayoutFileName;
            }
        }

        public static string DesktopClientLayoutFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _desktopClientLayoutFileName ) ) { _desktopClientLayoutFileName = Path.Combine( ClientDataFolder, "Layout.config" ); }
                return _desktopClientLayoutFileName;
            }
        }

        public static string UserSessionSettingsFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _userSessionSettingsFileName ) ) { _userSessionSettingsFileName = Path.Combine( ClientDataFolder, "Session.config" ); }
                return _userSessionSettingsFileName;
            }
        }

        public static string ConcurrentSessionSettingsFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _concurrentSessionSettingsFileName ) ) { _concurrentSessionSettingsFileName = Path.Combine( ClientDataFolder, "ConcurrentSession.config" ); }
                return _concurrentSessionSettingsFileName;
            }
        }

        /// <summary>
        /// Unlike the other settings files, this one is named with an .xml extension.
        /// </summary>
        public static string ExpressionStoreFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _expressionStoreFileName ) ) { _expressionStoreFileName = Path.Combine( ClientDataFolder, "ExpressionStore.xml" ); }
                return _expressionStoreFileName;
            }
        }

        public static string ConfigureWindowSettingsFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _configureWindowSettingsFileName ) ) { _configureWindowSettingsFileName = Path.Combine( ClientDataFolder, "ConfigureIndexWindowSettings.config" ); }
                return _configureWindowSettingsFileName;
            }
        }

        public static string SendToServerWindowSettingsFileName
        {
            get
            {
                if ( String.IsNullOrEmpty( _sendToWindowSettingsFileName ) ) { _sendToWindowSettingsFileName = Path.Combine( ClientDataFolder, "SendToServerWindowSettings.config" ); }
                return _sendToWindowSettingsFileName;
            }
        }
    }
}
