/*
 * Tells the shared persistence base which resource path holds the concurrent session settings,
 * which concrete type to load from it, and which lock guards the file.
 */
using System;
using System.Threading;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Settings.Persistence
{
    public class PersistConcurrentSessionSettings : PersistSettingsBase<IConcurrentSessionSettings>
    {
        protected override string GetSettingsFileName()
        {
            
            return SystemTypes.Properties.Resources.ConcurrentSessionSettingsPath;
        }

        protected override Mutex GetMutex() { return Mutex; }
        
        protected override Type GetSettingsType()
        {
            return typeof(ConcurrentSessionSettings);
        }
        
        /// <summary>
        /// Named after the settings path plus "Mutex", so any process that builds the same name
        /// shares one system mutex; it is created unowned.
        /// </summary>
        static readonly Mutex Mutex = new Mutex(false, $"{SystemTypes.Properties.Resources.ConcurrentSessionSettingsPath}Mutex");
    }
}
