using ZallaLor.Client.Common;

namespace ZallaLor.Client.Settings
{
    /// <summary>
    /// Where the settings of the installation live.
    /// </summary>
    public static class EnvironmentSettings
    {
        /// <summary>
        /// The all-users output settings file (Settings\Output.config under the all-users data folder),
        /// the file Constants.OutputSettingsFileName names for an all-users install.
        /// </summary>
        public static string DefaultFixedSettingsLocation =>
            System.IO.Path.Combine(System.IO.Path.Combine(Constants.AllUsersDataFolder, "Settings"), "Output.config");
    }
}
