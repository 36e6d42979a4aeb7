#region Using Statements

using System;
using Microsoft.Win32;

#endregion

namespace ZallaLor.Client.Common
{
    public partial class RegistryHelpers
    {
        /// <summary>
        /// Reads a feature flag (such as Constants.OutlookPluginInstalledToken) that the installer writes under
        /// ClientRegistryKeyPath, in HKLM for an all-users install and in HKCU otherwise. A DWORD counts when it is
        /// not 0, a string when it reads "True". A missing key or value, or any other content, gives false.
        /// </summary>
        public static bool IsFeatureInstalled( string token )
        {
            try
            {
                bool? isAllUser = IsAllUserInstall();
                using ( RegistryKey baseKeyHk = RegistryKey.OpenBaseKey( isAllUser != null && isAllUser.Value ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, RegistryView.Registry64 ) )
                {
                    using ( RegistryKey messages = baseKeyHk.OpenSubKey( Constants.ClientRegistryKeyPath, RegistryKeyPermissionCheck.ReadSubTree ) )
                    {
                        object value = messages != null ? messages.GetValue( token ) : null;
                        if ( value is int ) return (int)value != 0;

                        bool installed;
                        return value != null && bool.TryParse( value.ToString(), out installed ) && installed;
                    }
                }
            }
            catch
            {
                return false;
            }
        }
    }
}
