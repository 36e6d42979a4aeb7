/*
 * Supplies the persistence base with the expression store's file path, the ExpressionStore type to
 * load, and the named lock for that file.
 */
using System;
using System.Threading;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Settings.Persistence
{
    public class PersistExpressionStore : PersistSettingsBase<IExpressionStore>
    {
        protected override string GetSettingsFileName()
        {
            
            return SystemTypes.Properties.Resources.ExpressionStorePath;
        }

        protected override Mutex GetMutex() { return Mutex; }
        
        protected override Type GetSettingsType()
        {
            return typeof(ExpressionStore);
        }
        
        /// <summary>
        /// The name is the path plus "Mutex", shared across processes using that name; it starts
        /// unowned.
        /// </summary>
        static readonly Mutex Mutex = new Mutex(false, $"{SystemTypes.Properties.Resources.ExpressionStorePath}Mutex");
    }
}
