/*
 * Finds where Qualeto is installed and where it keeps data by reading values under the HKLM key in
 * QualetoRegistryKeyPath, and fixes the config, settings, licence and preferences paths from that
 * during static initialisation. Static fields initialise in text order, so the registry path is
 * set before QualetoConfigDirectory triggers the lookup through QualetoProgramDataDirectory. The
 * program data directory and product version are cached in private fields after their first read.
 * Preferences are opened as IniFile objects while holding a named mutex.
 */
using Microsoft.Win32;
using System;
using System.Security.AccessControl;
using System.Threading;

namespace Qualeto.CSCommon
{
    public static class QualetoConstants
    {
        public static readonly string QualetoApplicationGuid = "{42F87BA6-4FB1-44C1-A06E-ABE0B5D7F5F5}";
        public static readonly string QualetoProductName = "Qualeto";
        /// <summary>
        /// The licence manager's message box caption and the name its offline request file starts with.
        /// </summary>
        public static readonly string ProductFullName = QualetoProductName;
        public static readonly string QualetoProductCode = QualetoProductName;
        public static readonly string ProgramDataFolderDirToken = "FolderPath";
        public static readonly string QualetoConfigDirectoryToken = "ConfigFolder";
        /// <summary>
        /// Registry value name whose string GetProgramDataDirectory appends to the common
        /// application data folder.
        /// </summary>
        public static readonly string QualetoProgramDataPathToken = "DataPath";
        public static readonly string QualetoEngineKeyToken = QualetoProductName + "Engine";
        public static readonly string QualetoSettingsFileToken = "QualetoSettings";
        public static readonly string QualetoMainRegKeyToken = QualetoProductName;
        public static readonly string QualetoLicenseFileNameToken = "aiKEY.acp";
        /// <summary>
        /// Built from the two tokens declared above it. The result is
        /// "SOFTWARE\Qualeto\QualetoEngine\" under HKLM.
        /// </summary>
        public static readonly string QualetoRegistryKeyPath = "SOFTWARE" + "\\" + QualetoMainRegKeyToken + "\\" + QualetoEngineKeyToken + "\\";
        /// <summary>
        /// When the key or value is missing, programDataPath stays empty and Path.Combine returns
        /// the common folder unchanged; a value of "Qualeto" gives that folder plus "\Qualeto".
        /// </summary>
        public static string GetProgramDataDirectory()
        {
            string programDataPath = "";
            // If this runs before QualetoRegistryKeyPath has been initialised, the field is null
            // and the registry read is skipped, leaving only the common folder.
            if (!string.IsNullOrEmpty(QualetoRegistryKeyPath))
            {
                using (RegistryKey mainKey = Registry.LocalMachine.OpenSubKey(QualetoRegistryKeyPath))
                {
                    if (mainKey != null)
                    {
                        var programDataPathValue = mainKey.GetValue(QualetoProgramDataPathToken);
                        // The direct cast throws InvalidCastException if the value is stored as a
                        // non-string registry type such as a DWORD.
                        programDataPath = programDataPathValue != null ? (string)programDataPathValue : "";
                    }
                }
            }
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), programDataPath);
        }
        public static string QualetoVersion
        {
            get
            {
                // ProductVersion can be null, in which case the file is read again on the next
                // access. If the installation directory is empty, Path.Combine yields the bare
                // "Qualeto.exe", resolved against the current directory.
                if (String.IsNullOrEmpty(_qualetoVersion))
                {
                    // Read once from Qualeto.exe in the installation folder and then cached for
                    // the rest of the process.
                    _qualetoVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.IO.Path.Combine(QualetoInstallationDirectory, "Qualeto.exe")).ProductVersion;
                }
                return _qualetoVersion;
            }
        }
        /// <summary>
        /// Reads the registry on every access, with no caching. Returns "" when the key or the
        /// InstallationDirectory value is absent or not a string; otherwise GetFullPath normalises
        /// the stored path.
        /// </summary>
        public static string QualetoInstallationDirectory
        {
            get
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(QualetoRegistryKeyPath, RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.ReadKey);
                if (key != null)
                {
                    string value = key.GetValue("InstallationDirectory") as string;
                    return (value == null ? null : System.IO.Path.GetFullPath(value)) ?? "";
                }
                return "";
            }
        }

        /// <summary>
        /// Unlike GetProgramDataDirectory, the FolderPath value is returned as stored, not
        /// combined; when the key or value is missing or not a string, the common application data
        /// folder itself is returned.
        /// </summary>
        public static string GetProgramDataFolderDir()
        {
            string programDataFolderDir = null;
            if (!string.IsNullOrEmpty(QualetoRegistryKeyPath))
            {
                using (RegistryKey mainKey = Registry.LocalMachine.OpenSubKey(QualetoRegistryKeyPath, RegistryKeyPermissionCheck.ReadSubTree))
                {
                    if (mainKey != null)
                    {
                        programDataFolderDir = mainKey.GetValue(ProgramDataFolderDirToken) as string;
                    }
                }
            }
            return programDataFolderDir ?? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }
        /// <summary>
        /// Read during static initialisation, which triggers the registry lookup through
        /// QualetoProgramDataDirectory. The settings, key, licence and preferences paths below are
        /// all fixed from this one result.
        /// </summary>
        public static readonly string QualetoConfigDirectory = System.IO.Path.Combine(QualetoProgramDataDirectory, QualetoConfigDirectoryToken);
        public static readonly string QualetoSettingsFilePath = System.IO.Path.Combine(QualetoConfigDirectory, QualetoSettingsFileToken + ".cfg");
        public static readonly string QualetoSettingsKeyFilePath = System.IO.Path.Combine(QualetoConfigDirectory, QualetoSettingsFileToken + ".key");
        public static string QualetoLicenseFileName = System.IO.Path.Combine(QualetoConfigDirectory, QualetoLicenseFileNameToken);
       
        /// <summary>
        /// Has no initialiser on purpose. An initialiser here would run after the QualetoConfigDirectory
        /// initialiser above and wipe the value cached there.
        /// </summary>
        private static string _programDataDirectory;

        /// <summary>
        /// Cache for QualetoVersion; null or empty means the version has not been read yet.
        /// </summary>
        private static string _qualetoVersion;
        public static readonly string SvPreferencesFileNameToken = "Preferences.cfg";
        public static readonly string QualetoSettingsMutex = "QualetoSettingsMutex";
        /// <summary>
        /// Declared after QualetoConfigDirectory, so by text order that field is already set when
        /// this path is built.
        /// </summary>
        public static readonly string QualetoPreferencesFileName = System.IO.Path.Combine(QualetoConfigDirectory, SvPreferencesFileNameToken);
        /// <summary>
        /// First accessed from the QualetoConfigDirectory initialiser, so the registry is normally
        /// read once per process.
        /// </summary>
        public static string QualetoProgramDataDirectory
        {
            get
            {
                if (String.IsNullOrEmpty(_programDataDirectory))
                {
                    _programDataDirectory = GetProgramDataDirectory();
                }
                return _programDataDirectory;
            }
        }
        /// <summary>
        /// Shared instance, used only when GetPreferencesIni is called with newInstance false.
        /// </summary>
        private static IniFile _preferencesIni;
        /// <summary>
        /// Always returns a fresh IniFile, so callers share no state with each other or with the
        /// cached instance.
        /// </summary>
        public static IniFile GetPreferences()
        {
            return GetPreferencesIni(true);
        }
        /// <summary>
        /// With newInstance true, a new IniFile is built on every call and the cache is untouched;
        /// with false, the cached instance is created once and reused. The null check is repeated
        /// inside the mutex so two threads racing past the outer check create only one instance.
        /// </summary>
        private static IniFile GetPreferencesIni(bool newInstance)
        {
            #region preferences INI
            if (newInstance || _preferencesIni == null)
            {
                // The mutex is named, so it is shared with every process that opens the same name,
                // and WaitOne blocks until any other holder releases it.
                var settingsMutex = new Mutex(false, QualetoSettingsMutex);
                settingsMutex.WaitOne();
                try
                {
                    if (newInstance)
                    {
                        return new IniFile(QualetoPreferencesFileName);
                    }
                    else
                    {
                        if (_preferencesIni == null)
                        {
                            _preferencesIni = new IniFile(QualetoPreferencesFileName);
                        }
                    }
                }
                finally
                {
                    // Released in finally so an exception from the IniFile constructor does not
                    // leave the mutex held and block other threads or processes.
                    settingsMutex.ReleaseMutex();
                }
            }
            return _preferencesIni;
            #endregion preferences INI
        }

        public static readonly string CertPassword = "qO*-0-0-0pVWnM";
    }
}
