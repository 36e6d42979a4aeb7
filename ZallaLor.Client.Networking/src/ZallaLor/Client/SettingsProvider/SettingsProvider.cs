using System.Configuration;

namespace ZallaLor.Client.SettingsProvider
{
    /// <summary>
    /// Settings of the client's cloud service
    /// </summary>
    public static class SettingsProvider
    {
        /// <summary>
        /// Base address of the cloud service, ending in "/" (application setting "CloudUrl")
        /// </summary>
        public static string CloudUrl { get; set; } = ConfigurationManager.AppSettings["CloudUrl"];
    }
}
