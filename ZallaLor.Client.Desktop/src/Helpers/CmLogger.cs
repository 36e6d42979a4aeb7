/*
 * Passes Caliburn.Micro's log calls to one NLog logger named Caliburn.Micro, which renders the
 * format strings and their arguments.
 */
using System;
using Caliburn.Micro;

namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// Caliburn's log written to NLog.
    /// </summary>
    public class CmLogger : ILog
    {
        /// <summary>
        /// Static, so every instance writes to the same logger.
        /// </summary>
        private static readonly NLog.Logger Logger = NLog.LogManager.GetLogger("Caliburn.Micro");

        public void Info(string format, params object[] args) => Logger.Info(format, args);

        public void Warn(string format, params object[] args) => Logger.Warn(format, args);

        public void Error(Exception exception) => Logger.Error(exception);
    }
}
