using System;
using System.IO;
using ZallaLor.Client.UserControls.Helpers;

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
        /// The culture name the Profiles settings page saved (AppLang.Culture, kept in Language.config).
        /// </summary>
        public static string GetCurrentUICulture()
        {
            return AppLang.Culture;
        }
    }
}
