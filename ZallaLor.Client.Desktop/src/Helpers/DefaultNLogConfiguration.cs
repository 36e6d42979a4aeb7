using System;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// The logging used when no NLog configuration file is found: Info and above to a daily file under the user's
    /// local application data (ZallaLor\Client\Logs).
    /// </summary>
    public static class DefaultNLogConfiguration
    {
        public static void Set()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZallaLor", "Client", "Logs");

            var config = new LoggingConfiguration();
            var file = new FileTarget("file")
            {
                FileName = Path.Combine(folder, "${shortdate}.log"),
                Layout = "${longdate} ${level:uppercase=true} ${logger} ${message} ${exception:format=tostring}"
            };
            config.AddTarget(file);
            config.AddRule(LogLevel.Info, LogLevel.Fatal, file);

            LogManager.Configuration = config;
        }
    }
}
