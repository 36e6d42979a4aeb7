/*
 * Gives the persistence base the input settings file path, the InputSettings type to load, and the
 * named mutex; InputSettings.ReadSettings loads through this class.
 */
using System;
using System.Threading;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Settings.Persistence
{
    public class PersistInputSettings : PersistSettingsBase<IInputSettings>
    {
        protected override string GetSettingsFileName()
        {
            
            return SystemTypes.Properties.Resources.InputSettingsPath;
        }

        protected override Mutex GetMutex() { return Mutex; }
        
        protected override Type GetSettingsType()
        {
            return typeof(InputSettings);
        }
        
        /// <summary>
        /// The name is built from the path plus "Mutex", so processes using that name share one
        /// lock; it starts unowned.
        /// </summary>
        static readonly Mutex Mutex = new Mutex(false, $"{SystemTypes.Properties.Resources.InputSettingsPath}Mutex");
    }
}
