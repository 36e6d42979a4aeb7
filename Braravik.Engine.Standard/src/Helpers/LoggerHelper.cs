/*
 * Turns on file logging only when a marker file exists. The first call to SetConfiguration checks
 * for that file and caches the answer in two static flags, so later calls never check again. When
 * logging is enabled, each call replaces the NLog configuration with a single file target under
 * the user's local application data. It then gives the native image processor a log directory of
 * its own.
 */
using NLog;
using NLog.Config;
using NLog.Targets;

namespace Braravik.Engine.Standard.Helpers
{
    public class LoggerHelper
    {
        /// <summary>
        /// _isLog holds the result of the first check. Creating or deleting the marker file
        /// afterwards has no effect for the rest of the process.
        /// </summary>
        private static bool _isLog = false;
        private static bool _isFirstCall = true;

        /// <summary>
        /// This is for creating log by default at our local config path
        /// </summary>
        public static void SetConfiguration()
        {
            if (_isFirstCall)
            {
                // The path is relative, so it resolves against the process's current working
                // directory.
                if (System.IO.File.Exists("BraravikEngineLog.bin"))
                {
                    _isLog = true;
                }

                _isFirstCall = false;
            }

            if (!_isLog)
            {
                return;
            }

            string logFilePath =
                @"" + System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) +
                @"\Ubunye\Braravik\logs\BraravikEngine.log";

            LoggingConfiguration config = new LoggingConfiguration();
            // ArchiveAboveSize is in bytes, so NLog archives the log once it passes 500 * 1000 =
            // 500,000 bytes.
            FileTarget logfile = new FileTarget("logfile")
            {
                FileName = logFilePath,
                ArchiveAboveSize = 500 * 1000
            };
            config.AddRule(LogLevel.Trace, LogLevel.Fatal, logfile);

            LogManager.Configuration = config;

            EnableImageProcessorLogging();
        }

        /// <summary>
        /// Used to enable the image processor log by supplying a log path
        /// </summary>
        private static void EnableImageProcessorLogging()
        {
            try
            {
                string logPATH = System.IO.Path.Combine(
                    System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), "Norvedor",
                    "Braravik", "img");

                System.IO.Directory.CreateDirectory(logPATH);

                // The path is copied to unmanaged memory as a UTF-16 string and freed right after
                // the call, so the pointer is valid only while SetLogPath runs.
                System.IntPtr pLogPath = System.Runtime.InteropServices.Marshal.StringToHGlobalUni(logPATH);
                Braravik.Engine.Wrapper.ImageProcessorManaged.SetLogPath(pLogPath);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pLogPath);
            }
            catch (System.Exception e)
            {
                throw new Braravik.Engine.Wrapper.Models.BraravikException("Failed to enable the image Processor logs",
                    e.InnerException);
            }
        }
    }
}
