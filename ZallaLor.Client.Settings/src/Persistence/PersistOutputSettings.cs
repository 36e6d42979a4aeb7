/*
 * Gives the persistence base the output settings file path, the OutputSettings type to load, and
 * the named mutex guarding that file.
 */
using System;
using System.Threading;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Settings.Persistence
{
    public class PersistOutputSettings : PersistSettingsBase<IOutputSettings>
    {
        protected override string GetSettingsFileName()
        {
            
            return SystemTypes.Properties.Resources.OutputSettingsPath;
        }

        protected override Mutex GetMutex() { return Mutex; }
        
        protected override Type GetSettingsType()
        {
            return typeof(OutputSettings);
        }
        
        /// <summary>
        /// Built from the same name as OutputSettings.FileMutex, so both refer to one system mutex
        /// and take turns on the output settings file.
        /// </summary>
        static readonly Mutex Mutex = new Mutex(false, $"{SystemTypes.Properties.Resources.OutputSettingsPath}Mutex");
    }
}
