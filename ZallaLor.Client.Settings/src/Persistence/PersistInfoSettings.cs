/*
 * Gives the persistence base the info settings file path, the InfoSettings type to load, and the
 * named mutex guarding that file.
 */
using System;
using System.Threading;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Settings.Persistence
{
    public class PersistInfoSettings : PersistSettingsBase<IInfoSettings>
    {
        protected override string GetSettingsFileName()
        {
            
            return SystemTypes.Properties.Resources.InfoSettingsPath;
        }

        protected override Mutex GetMutex() { return Mutex; }
        
        protected override Type GetSettingsType()
        {
            return typeof(InfoSettings);
        }
        
        /// <summary>
        /// The name is built from the path plus "Mutex", so processes using that name share one
        /// lock; it starts unowned.
        /// </summary>
        static readonly Mutex Mutex = new Mutex(false, $"{SystemTypes.Properties.Resources.InfoSettingsPath}Mutex");
    }
}
