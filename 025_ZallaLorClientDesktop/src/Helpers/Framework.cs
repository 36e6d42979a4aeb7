using System;
using System.Configuration;
using System.IO;

namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// Where the running client finds its logging configuration and UI language.
    /// </summary>
    public static class Framework
    {
        /// <summary>
        /// NLog.config beside the executable.
        /// </summary>
        public static string GetLoggingSettingsFile()
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NLog.config");
        }

        /// <summary>
        /// The culture name in the application settings (appSettings "UICulture"); null when none is set.
        /// </summary>
        public static string GetCurrentUICulture()
        {
            return ConfigurationManager.AppSettings["UICulture"];
        }
    }
}
