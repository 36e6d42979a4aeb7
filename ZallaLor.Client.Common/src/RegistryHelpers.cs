/*
 * Reads and writes the client's registry state: capture pack type, install scope, the next
 * phone-home date and the registration code, plus checks for other installed software. Many
 * methods first call IsAllUserInstall, which reads HKLM. They then open
 * Constants.ClientRegistryKeyPath in the 64-bit view, under HKLM for an all-users install and
 * under HKCU otherwise; the registration code methods use HKCU only. Secrets go through one shared
 * Crypto instance, whose salt the static constructor loads before any member is used. The
 * phone-home date and the registration code are each encrypted with their own fixed shared secret.
 * Many methods catch registry errors and return a neutral value such as Undefined, null or false.
 */
#region Using Statements

using System;
using System.Linq;
using Microsoft.Win32;

#endregion

namespace ZallaLor.Client.Common
{
    public partial class RegistryHelpers
    {
        /// <summary>
        /// Caches the salt text read from HKLM. Null or empty makes the Salt getter read the
        /// registry again.
        /// </summary>
        private static string _salt;
        private static readonly Crypto Crypto = new Crypto();

        /// <summary>
        /// Reads the "Name" value of SOFTWARE\ZallaLor\Qualeto from the 64-bit HKLM view. It yields
        /// null if the key or the value is absent.
        /// </summary>
        private static string Salt
        {
            get
            {
                if ( !String.IsNullOrEmpty( _salt ) )
                {
                    return _salt;
                }
                using ( RegistryKey localMachine = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 )
                                                            .OpenSubKey( @"SOFTWARE\ZallaLor\Qualeto" ) )
                {
                    object name = localMachine != null ? localMachine.GetValue( "Name" ) : null;
                    _salt = name != null ? name.ToString() : null;
                }
                return _salt;
            }
        }

        /// <summary>
        /// Runs once, before the first use of any static member. Setting the salt here means every
        /// encrypt or decrypt call derives its key from the same salt.
        /// </summary>
        static RegistryHelpers()
        {
            Crypto.SetSalt( Salt );
        }

        /// <summary>
        /// Reads the "Capture Pack" value as a nullable int, so a missing key or value gives
        /// Undefined, and a value of another type throws the cast exception that the catch turns
        /// into Undefined.
        /// </summary>
        public static CapturePackType CapturePackType()
        {
            try
            {
                bool? isAllUser = IsAllUserInstall();
                using ( RegistryKey baseKeyHk = RegistryKey.OpenBaseKey( isAllUser != null && isAllUser.Value ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, RegistryView.Registry64 ) )
                {
                    using ( RegistryKey messages = baseKeyHk.OpenSubKey( Constants.ClientRegistryKeyPath, RegistryKeyPermissionCheck.ReadSubTree ) )
                    {
                        var capturePackDword = messages != null ? (int?)messages.GetValue( "Capture Pack") : null;

                        if ( !capturePackDword.HasValue )
                        {
                            return ZallaLor.Client.Common.CapturePackType.Undefined;
                        }

                        // Maps stored numbers to types. For example, 2 gives MobileClient, while 1
                        // and any number outside 0–3 give Undefined.
                        switch ( capturePackDword )
                        {
                            case 0:
                                return ZallaLor.Client.Common.CapturePackType.DesktopClient;
                            case 1:
                                return ZallaLor.Client.Common.CapturePackType.Undefined;
                            case 2:
                                return ZallaLor.Client.Common.CapturePackType.MobileClient;
                            case 3:
                                return ZallaLor.Client.Common.CapturePackType.Standalone;
                            default:
                                return ZallaLor.Client.Common.CapturePackType.Undefined;
                        }
                    }
                }
            }
            catch
            {
                return ZallaLor.Client.Common.CapturePackType.Undefined;
            }
        }

        /// <summary>
        /// Writes the enum's integer value, then returns the type mapped from that same integer
        /// with the table used by CapturePackType, without reading the value back. If the client
        /// key is missing, nothing is written but the mapped value is still returned. Any exception
        /// gives Undefined.
        /// </summary>
        public static CapturePackType SetCapturePackType( CapturePackType newValue )
        {
            try
            {
                bool? isAllUser = IsAllUserInstall();
                using ( RegistryKey baseKeyHk = RegistryKey.OpenBaseKey( isAllUser != null && isAllUser.Value? RegistryHive.LocalMachine : RegistryHive.CurrentUser, RegistryView.Registry64 ) )
                {
                    using ( RegistryKey messages = baseKeyHk.OpenSubKey( Constants.ClientRegistryKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree, System.Security.AccessControl.RegistryRights.SetValue ) )
                    {
                        if ( messages != null ) messages.SetValue( "Capture Pack", (int)newValue );
                        
                        switch ( (int)newValue )
                        {
                            case 0:
                                return ZallaLor.Client.Common.CapturePackType.DesktopClient;
                            case 1:
                                return ZallaLor.Client.Common.CapturePackType.Undefined;
                            case 2:
                                return ZallaLor.Client.Common.CapturePackType.MobileClient;
                            case 3:
                                return ZallaLor.Client.Common.CapturePackType.Standalone;
                            default:
                                return ZallaLor.Client.Common.CapturePackType.Undefined;
                        }
                    }
                }
            }
            catch ( Exception )
            {
                return ZallaLor.Client.Common.CapturePackType.Undefined;
            }
        }

        /// <summary>
        /// Scans the Uninstall entries in HKLM. The first entry whose DisplayName matches
        /// productName, ignoring case, decides the result. For example, a DisplayVersion of "8.1.2"
        /// with thisMajorVersion 9 gives true. A missing DisplayVersion gives false, and a version
        /// string that Version cannot parse throws to the caller.
        /// </summary>
        public static bool IsOlderVersionInstalled( string productName, int thisMajorVersion )
        {
            using ( RegistryKey hklm = Registry.LocalMachine
                                                .OpenSubKey( @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall" ) )
            {
                if ( hklm == null ) return false;

                string[] subKeyNames = hklm.GetSubKeyNames();

                for ( int i = 0; i < subKeyNames.Length; i += 1 )
                {
                    using ( RegistryKey subKey = hklm.OpenSubKey( subKeyNames[ i ] ) )
                    {
                        if ( subKey == null ) continue;

                        var subKeyDisplayName = (string)subKey.GetValue( "DisplayName" );

                        if ( String.Compare( subKeyDisplayName, productName, StringComparison.OrdinalIgnoreCase ) != 0 ) continue;

                        var installedVersion = (string)subKey.GetValue( "DisplayVersion", null );

                        if ( installedVersion == null ) return false;

                        return ( new Version( installedVersion ).Major < thisMajorVersion );
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads the string value "IsAllUser" from the 64-bit HKLM client key. An absent value
        /// gives null. "True" or "false" parse without regard to case. Any other text or a
        /// non-string value throws inside the try and also gives null, and callers treat null the
        /// same as false.
        /// </summary>
        public static bool? IsAllUserInstall()
        {
            try
            {
                using ( RegistryKey baseKeyHklm = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 ) )
                {
                    using ( RegistryKey messages = baseKeyHklm.OpenSubKey( Constants.ClientRegistryKeyPath, RegistryKeyPermissionCheck.ReadSubTree ) )
                    {
                        var result = (string)( messages != null ? messages.GetValue( "IsAllUser" ) : null );

                        return result == null ? (bool?)null : bool.Parse( result );
                    }
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// The due date is the current UTC time plus phoneHomePeriod days; for example, 30 gives a
        /// date one month ahead, and a negative number gives a date in the past. The date is
        /// formatted with the current culture before encryption.
        /// </summary>
        public static bool SetPhoneHomeDate( int phoneHomePeriod )
        {
            DateTime tempDateTime = DateTime.UtcNow;

            DateTime phoneHomeDate = tempDateTime.AddDays( phoneHomePeriod );

            var encryptedDateTime = Crypto.EncryptStringAes( phoneHomeDate.ToString(), "OliveBranch" );
            
                // Encryption returns an empty string only for empty input, and the formatted date
                // is never empty. So in practice the result is whatever SavePhoneHome returns.
                if ( !String.IsNullOrEmpty( encryptedDateTime ) )
                {
                    return SavePhoneHome( encryptedDateTime );
                }
            return false;
        }

        /// <summary>
        /// Decrypts the stored value and parses it with the current culture, so the write and the
        /// read must run under compatible date formats. A missing value, a decryption failure or a
        /// parse failure all yield DateTime.MinValue.
        /// </summary>
        public static DateTime GetPhoneHomeDate()
        {
            var result = GetPhoneHome();
            if ( !String.IsNullOrEmpty( result ) )
            {
                // try to decrypt it first
                try
                {
                    return DateTime.Parse( Crypto.DecryptStringAes( result, "OliveBranch" ) );
                }
                catch
                {
                    // fail silently an do the prescribed action
                    return DateTime.MinValue;
                }
            }
            else
            {
                // If nothing is there ZallaLor should be contacted. The prescribed action is to 
                // disable functionality. Return a DateTime that will indicate this behavior.
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Returns true even when the client key does not exist and nothing was written. It returns
        /// false only when opening the key or writing the value throws.
        /// </summary>
        private static bool SavePhoneHome( string phoneHomeDateString )
        {
            try
            {
                bool? isAllUser = IsAllUserInstall();
                using ( RegistryKey baseKeyHk = RegistryKey.OpenBaseKey( isAllUser != null && isAllUser.Value ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, RegistryView.Registry64 ) )
                {
                    using ( RegistryKey messages = baseKeyHk.OpenSubKey( Constants.ClientRegistryKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree ) )
                    {
                        if ( messages != null ) messages.SetValue( "Phone Home", phoneHomeDateString );
                    }
                }
                return true;
            }
            catch ( Exception )
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the client key is absent. Any exception while reading, including
        /// reading a missing "Phone Home" value, gives an empty string, and GetPhoneHomeDate treats
        /// null and empty alike.
        /// </summary>
        private static string GetPhoneHome()
        {
            try
            {
                bool? isAllUser = IsAllUserInstall();
                using ( RegistryKey baseKeyHk = RegistryKey.OpenBaseKey( isAllUser != null && isAllUser.Value ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, RegistryView.Registry64 ) )
                {
                    using ( RegistryKey messages = baseKeyHk.OpenSubKey( Constants.ClientRegistryKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree ) )
                    {
                        return messages != null ? messages.GetValue( "Phone Home" ).ToString() : null;

                    }
                }
            }
            catch ( Exception )
            {
                return String.Empty;
            }
        }

        public static bool OutlookPluginInstalled()
        {
            return IsFeatureInstalled( Constants.OutlookPluginInstalledToken );
        }

        /// <summary>
        /// Judges Outlook present only by whether the CurVer subkey of Outlook.Application exists
        /// under HKEY_CLASSES_ROOT. Any exception counts as not installed.
        /// </summary>
        public static bool IsOutlookInstalled()
        {
            // Outlook 2007 adds HKEY_CLASSES_ROOT\Outlook.Application\CurVer = Outlook.Application.12 key
            try
            {
                var outlookVersion = Registry.ClassesRoot.OpenSubKey( @"Outlook.Application\CurVer" );

                return outlookVersion != null;
            }
            catch
            {
                return false;
            }
        }

        public static bool VpdInstalled()
        {
            return IsFeatureInstalled( Constants.PrinterUploadApplicationToken );
        }

        public static bool ShellInstalled()
        {
            return IsFeatureInstalled( Constants.ShellExtensionInstalledToken );
        }

        /// <summary>
        /// Reads only HKCU, whatever the install type, through the default registry view. A missing
        /// or empty value gives null, and any exception, including a failed decryption, also gives
        /// null.
        /// </summary>
        public static string GetRegistrationCode()
        {
            try
            {
                using ( RegistryKey localMachine = Registry.CurrentUser
                                                            .OpenSubKey( Constants.ClientRegistryKeyPath ) )
                {
                    string decryptedCode;
                    var encryptedCode = (string)( localMachine != null ? localMachine.GetValue( Constants.ClientRegistrationCodeToken ) : null );

                    decryptedCode = String.IsNullOrEmpty( encryptedCode )
                                        ? null
                                        : Crypto.DecryptStringAes( encryptedCode, "YewTree" );
                    return decryptedCode;
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Works only under HKCU. It does nothing if root does not exist or already has a subkey
        /// with exactly this name. A name that differs only in case falls through to CreateSubKey,
        /// which opens the existing key because registry names ignore case.
        /// </summary>
        private static void CreateSubKey( string root, string subKey )
        {
            using ( var baseKey = Registry.CurrentUser.OpenSubKey( root, RegistryKeyPermissionCheck.ReadWriteSubTree ) )
            {
                if ( baseKey == null || ( from subKeys in baseKey.GetSubKeyNames()
                                           where subKeys == subKey
                                           select subKey ).ToList().Any() )
                {
                    return;
                }

                using ( baseKey.CreateSubKey( subKey ) )
                {
                }
            }
        }

        private static void CreateKey()
        {
            CreateSubKey( "Software", "ZallaLor" );
            // Creates only the last level. SOFTWARE\ZallaLor\Qualeto must already exist under HKCU,
            // otherwise nothing is created.
            CreateSubKey( Constants.ClientRegistryRootPath, "Qualeto Client" );
        }

        /// <summary>
        /// Rejects a null or empty code. It tries to build the HKCU key path first, then writes the
        /// encrypted code only if the client key can be opened, and otherwise returns without
        /// writing.
        /// </summary>
        public static void SetClientRegistrationCode( string clientRegistrationCode )
        {
            if ( String.IsNullOrEmpty( clientRegistrationCode ) ) throw new ArgumentNullException( clientRegistrationCode );
            //Create the qualeto thick client registry tree if needed
            CreateKey();
            
            using ( RegistryKey localMachine = Registry.CurrentUser
                                                        .OpenSubKey( Constants.ClientRegistryKeyPath, RegistryKeyPermissionCheck.ReadWriteSubTree ) )
            {
                string encryptedCode = Crypto.EncryptStringAes( clientRegistrationCode, "YewTree" );
                if ( localMachine == null ) return;
                localMachine.SetValue( Constants.ClientRegistrationCodeToken, encryptedCode );
            }
        }

        /// <summary>
        /// Reads "Version" from the client key in HKLM for an all-users install and in HKCU
        /// otherwise. It returns null if the key or value is missing. This method has no catch, so
        /// registry access errors reach the caller.
        /// </summary>
        public static string GetInstalledVersion()
        {
            bool? isAllUser = IsAllUserInstall();
            if ( isAllUser != null && isAllUser.Value )
            {
                using ( RegistryKey baseKeyHk = RegistryKey.OpenBaseKey( RegistryHive.LocalMachine, RegistryView.Registry64 ) )
                {
                    using ( RegistryKey messages = baseKeyHk.OpenSubKey( Constants.ClientRegistryKeyPath, RegistryKeyPermissionCheck.ReadSubTree ) )
                    {
                        object version = messages != null ? messages.GetValue( "Version" ) : null;
                        return version != null ? version.ToString() : null;

                    }
                }
            }
            else
            {
                using ( RegistryKey baseKeyHk = RegistryKey.OpenBaseKey( RegistryHive.CurrentUser, RegistryView.Registry64 ) )
                {
                    using ( RegistryKey messages = baseKeyHk.OpenSubKey( Constants.ClientRegistryKeyPath, RegistryKeyPermissionCheck.ReadSubTree ) )
                    {
                        object version = messages != null ? messages.GetValue( "Version" ) : null;
                        return version != null ? version.ToString() : null;

                    }
                }
            }
        }

    }
}
