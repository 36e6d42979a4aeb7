using System;
using System.IO;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// The user's folders the settings pages place files in (the client's data folder is ZallaLor.Client.Common's).
    /// </summary>
    public static class ClientInformation
    {
        public static string AppDataPath => ZallaLor.Client.Common.Constants.ClientDataFolder;

        public static string MyDocPath => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        public static string LocalAppDataPath => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        /// <summary>Whether the path lies under the base folder (letter case ignored when asked).</summary>
        public static bool CommonPathComapare(string basePath, string path, bool ignoreCase) =>
            Path.GetFullPath(path).StartsWith(Path.GetFullPath(basePath), ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
    }

    /// <summary>
    /// Names of the profiles settings page: the extension of a profile's layout file (layouts are .config files, as
    /// ZallaLor.Client.Common's Layout.config) and the name ZallaLor.Client.Settings's ProfilesSettings gives the default profile.
    /// </summary>
    public static class AppConstants
    {
        public const string LayoutsExtension = ".config";

        public const string DefaultProfileName = "$$$_DEFAULT";
    }
}
