/*
 * Stores a session's user name, display name and password in a usersessionsettings element,
 * keeping the password in memory as a SecureString and in the element only in encrypted form. The
 * element constructor decrypts the stored password with the "aes" setting and copies it into a new
 * SecureString. Save turns the SecureString back into text and encrypts it with the same key and
 * algorithm, so the two sides must change together.
 */
using System;
using System.Xml.Linq;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Common;
using System.Security;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Settings
{
    public class UserSessionSettings : VersionXmlContainerBase, IUserSessionSettings
    {
        public UserSessionSettings(IUserSessionSettings userSessionSettings) : this(new XElement(RootNode))
        {
            if (userSessionSettings == null)
                throw new ArgumentNullException(paramName : "userSessionSettings");
            
            Version = CurrentVersion;
            
            Username = userSessionSettings.Username;
            DisplayName = userSessionSettings.DisplayName;
 
            // SecureString.Copy gives this object its own password instance, so disposing the
            // source leaves it intact; the source's Password must not be null.
            Password = userSessionSettings.Password.Copy();
        }

        public UserSessionSettings() : this(new XElement(RootNode))
        {
            Version = CurrentVersion;
        }

        public UserSessionSettings(XElement root) : base(root)
        {
            _crypto = new Crypto();
            _crypto.Key = "CRYPTO_KEY_PLACEHOLDER";
            RootName = RootNode;

            // The crypto helper is set before this early return, so it is available to Save
            // whatever the root.
            if (RootElement == null)
                return;

            Version = CurrentVersion;

            Username = Element(UsernameNode);
            DisplayName = Element(DisplayNameNode);

            Password = new SecureString();

            var password = _crypto.ToUnsecureString(Element(PasswordNode), "aes");

            // The decrypted text is moved into the SecureString one character at a time through
            // AppendChar.
            for (int i = 0; i < password.Length; ++i)
            {
                var c = password[i];
                Password.AppendChar(c);
            }
        }

        public void Save()
        {
            this.RootElement?.RemoveNodes();

            Set<string>(UsernameNode, this.Username);
            Set<string>(DisplayNameNode, this.DisplayName);
            // Crypto.CreateString turns the SecureString back into text, which is then encrypted
            // with the same key and "aes" setting the constructor uses to decrypt it.
            Set<string>(PasswordNode, _crypto.ToSecureString(Crypto.CreateString(Password), "aes"));
        }
        
        public string Username { get; set; }
        public string DisplayName { get; set; }
        public System.Security.SecureString Password { get; set; }

        private readonly Crypto _crypto;

        public const string CurrentVersion = "1.0";
        public const string RootNode = "usersessionsettings";
        public const string UsernameNode = "username";
        public const string DisplayNameNode = "displayname";
        public const string PasswordNode = "password";
    }
}
