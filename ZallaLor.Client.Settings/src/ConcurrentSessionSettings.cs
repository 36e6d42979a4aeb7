using System;
using System.Xml.Linq;
using ZallaLor.Common;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Settings.ExceptionTypes;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Settings
{
    /// <summary>
    /// A concrete implementation of IConcurrentSessionSettings that represents the concurrentsessionsettings.xml file.
    /// </summary>
    public class ConcurrentSessionSettings : VersionXmlContainerBase, IConcurrentSessionSettings
    {
        #region Constants
        /// <summary>
        /// Defines the current version of the configuration file.
        /// </summary>
        public const string CurrentVersion = "1.0";

        /// <summary>
        /// Defines the root node string for the configuration file.
        /// </summary>
        public const string RootNode = "usersessionsettings";

        /// <summary>
        /// Defines the node string for the username.
        /// </summary>
        public const string UsernameNode = "username";

        /// <summary>
        /// Defines the node string for the password.
        /// </summary>
        public const string PasswordNode = "password";

        public const string UrlNode = "url";

        public const string LicenseHolderObjectIdNode = "licenseholderobjectid";
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the ConcurrentSessionSettings class.
        /// Defaults ana empty sessionl file.
        /// </summary>
        public ConcurrentSessionSettings()
            : this(new XElement(RootNode))
        {
            // Runs after the XElement constructor, which has already set Version when the root is
            // non-null.
            Version = Constants.ConcurrentSessionSettings.CurrentVersion;
        }

        /// <summary>
        /// Initializes a new instance of the ConcurrentSessionSettings class.
        /// </summary>
        /// <param name="root">The root element providing the xml base to use as this configuration file.</param> 
        /// <remarks>Only use when file already exists, otherwise use ConcurrentSessionSettings()</remarks>
        public ConcurrentSessionSettings(XElement root)
            : base(root)
        {
            // With a null root, Version, Username and Password all stay unset.
            if (RootElement == null)
            {
                return;
            }

            Version = Constants.ConcurrentSessionSettings.CurrentVersion;

            // These literal names must stay equal to UsernameNode and PasswordNode, which Save
            // writes.
            Username = GetXMLValue<string>("username");
            Password = GetXMLValue<string>("password");
            Url = GetXMLValue<string>(UrlNode);
            LicenseHolderObjectId = GetXMLValue<string>(LicenseHolderObjectIdNode);
        }

        /// <summary>
        /// Initializes a new instance of the ConcurrentSessionSettings class.
        /// </summary>
        /// <param name="concurrentSessionSettings">The existing ConcurrentSessionSettings file.</param> 
        public ConcurrentSessionSettings(IConcurrentSessionSettings concurrentSessionSettings)
            : this(new XElement(RootNode))
        {
            // The check runs only after the delegated constructor has already built an empty root.
            if (concurrentSessionSettings == null)
            {
                throw new ConcurrentSessionSettingsException("concurrentSessionSettings is null.");
            }

            Version = Constants.ConcurrentSessionSettings.CurrentVersion;
            Username = concurrentSessionSettings.Username;
            Password = concurrentSessionSettings.Password;
            Url = concurrentSessionSettings.Url;
            LicenseHolderObjectId = concurrentSessionSettings.LicenseHolderObjectId;
        }
        #endregion

        #region Public members
        /// <summary>
        /// Saves the changes for this configuration file to disk.
        /// </summary>
        public void Save()
        {
            var root = RootElement;
            if (root != null)
            {
                // The date stamp is updated before the values are written.
                root.ModifyDateTimeIfEquiped();
            }

            Set(UsernameNode, Username);
            // The password is written as it is held in the property. No Crypto step is applied in
            // this class.
            Set(PasswordNode, Password);
            Set(UrlNode, Url);
            Set(LicenseHolderObjectIdNode, LicenseHolderObjectId);
        }

        /// <summary>
        /// The concurrent-licence server with the stored login; null while no server URL is stored.
        /// </summary>
        public ConcurrentLicenseServer GetServer()
        {
            return string.IsNullOrEmpty(Url) ? null : new ConcurrentLicenseServer { Url = Url, UserName = Username, Password = Password };
        }

        /// <summary>
        /// The stored session's licence holder; null while none is stored.
        /// </summary>
        public ConcurrentLicenseSession GetCurrentSession()
        {
            return string.IsNullOrEmpty(LicenseHolderObjectId) ? null : new ConcurrentLicenseSession { LicenseHolderObjectId = LicenseHolderObjectId };
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Gets or sets the username for the concurrent session.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the URL of the concurrent-licence server and the licence holder the session logs in for.
        /// </summary>
        public string Url { get; set; }

        public string LicenseHolderObjectId { get; set; }

        /// <summary>
        /// Gets or sets the password for the concurrent session.
        /// </summary>
        public string Password { get; set; }
        #endregion
    }

    /// <summary>
    /// A concurrent-licence server and the login for it, as the concurrent session settings store them.
    /// </summary>
    public class ConcurrentLicenseServer
    {
        public string Url { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }
    }

    /// <summary>
    /// The current concurrent session: the licence holder it is for.
    /// </summary>
    public class ConcurrentLicenseSession
    {
        public string LicenseHolderObjectId { get; set; }
    }
}
