/*
 * Persists the capture pack options in the file "CapturePack.config". The options are created as
 * CapturePackSettings, and access is guarded by a named mutex shared with every other instance.
 */
using System;
using System.Threading;
using ZallaLor.Client.Settings.Interfaces;

namespace ZallaLor.Client.Settings.Persistence
{
    /// <summary>
    /// Binds CapturePackSettings to its file path and a per-path named mutex.
    /// </summary>
    public class PersistCapturePackSettings : PersistSettingsBase<ICapturePackSettings>
    {
        private const string SettingsPath = "CapturePack.config";

        protected override string GetSettingsFileName()
        {
            return SettingsPath;
        }

        /// <summary>
        /// The mutex is static, so every instance in the process hands out the same one.
        /// </summary>
        protected override Mutex GetMutex() { return Mutex; }

        protected override Type GetSettingsType()
        {
            return typeof(CapturePackSettings);
        }

        /// <summary>
        /// A named mutex, "CapturePack.configMutex", created without initial ownership. Windows
        /// shares a named mutex between processes, so other processes that open this name take the
        /// same lock.
        /// </summary>
        static readonly Mutex Mutex = new Mutex(false, $"{SettingsPath}Mutex");
    }
}
