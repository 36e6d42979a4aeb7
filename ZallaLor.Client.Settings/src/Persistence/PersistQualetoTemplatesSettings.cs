/*
 * Tells the persistence base which file holds the template settings, which
 * QualetoTemplatesSettings type to load, and which named lock guards it.
 */
using System;
using System.Threading;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Settings.Persistence
{
    public class PersistQualetoTemplatesSettings : PersistSettingsBase<IQualetoTemplatesSettings>
    {
        protected override string GetSettingsFileName()
        {
            
            return SystemTypes.Properties.Resources.QualetoTemplatesSettingsPath;
        }

        protected override Mutex GetMutex() { return Mutex; }
        
        protected override Type GetSettingsType()
        {
            return typeof(QualetoTemplatesSettings);
        }
        
        /// <summary>
        /// The name is the path plus "Mutex", shared by any process building that name; the mutex
        /// is created unowned.
        /// </summary>
        static readonly Mutex Mutex = new Mutex(false, $"{SystemTypes.Properties.Resources.QualetoTemplatesSettingsPath}Mutex");
    }
}
