using System;

namespace ZallaLor.Client.Settings.ExceptionTypes
{
    /// <summary>
    /// Raised when info settings cannot be made from what they are given.
    /// </summary>
    public class InfoSettingsException : Exception
    {
        public InfoSettingsException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Raised when concurrent-session settings cannot be made from what they are given.
    /// </summary>
    public class ConcurrentSessionSettingsException : Exception
    {
        public ConcurrentSessionSettingsException(string message) : base(message)
        {
        }
    }
}
