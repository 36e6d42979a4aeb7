using System;
using System.Collections.Generic;
using Braravik.Engine.Standard.Models;
using System.Xml.Linq;
using ZallaLor.Common;
using ZallaLor.Client.Common;
using ZallaLor.SystemTypes;
using ZallaLor.SystemTypes.Enums;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Settings.ExceptionTypes;

namespace ZallaLor.Client.Settings
{
    /// <summary>
    /// Class representing the info.xml file.
    /// </summary>
    public class InfoSettings : VersionXmlContainerBase, IInfoSettings
    {
        #region Constants
        /// <summary>
        /// Defines the root node string for the info element / file.
        /// </summary>
        public const string RootNode = "info";

        /// <summary>
        /// Defines the node containing the server address for the client.
        /// </summary>
        public const string ServerAddressNode = "serveraddress";

        /// <summary>
        /// Defines the node telling whether the client uses the concurrent-licence server.
        /// </summary>
        public const string UseAsJackNode = "useasjack";
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the InfoSettings class.
        /// </summary>
        /// <param name="root">The root element providing the xml base to use as this configuration file.</param>
        public InfoSettings(XElement root) : base(root)
        {
            // A null root returns early, so Version and ServerAddress stay unset.
            if (RootElement == null)
            {
                return;
            }

            Version = Constants.InfoSettings.CurrentVersion;

            // The literal name must stay equal to ServerAddressNode, which Save writes.
            ServerAddress = GetXMLValue<string>("serveraddress");
            UseAsJack = GetXMLValue<bool>(UseAsJackNode);
        }

        /// <summary>
        /// Initializes a new instance of the InfoSettings class.
        /// </summary>
        /// <param name="infoSettings">The existing InfoSettings to construct a new instance.</param>
        public InfoSettings(IInfoSettings infoSettings) : this(new XElement(RootNode))
        {
            Version = Constants.InfoSettings.CurrentVersion;

            // The null check comes after the delegated constructor and the first Version
            // assignment. A null argument throws InfoSettingsException, not an
            // ArgumentNullException.
            if (infoSettings == null)
            {
                throw new InfoSettingsException("infoSettings is null.");
            }

            Version = Constants.InfoSettings.CurrentVersion;
            ServerAddress = infoSettings.ServerAddress;
            UseAsJack = infoSettings.UseAsJack;
        }

        /// <summary>
        /// Initializes a new instance of the InfoSettings class.
        /// Defaults a new info.xml file.
        /// </summary>
        public InfoSettings()
            : this(new XElement(RootNode))
        {
            Version = Constants.InfoSettings.CurrentVersion;
        }
        #endregion

        #region Public members/methods
        /// <summary>
        /// Saves the changes made to the info.xml file.
        /// </summary>
        public void Save()
        {
            var root = RootElement;
            if (root != null)
            {
                root.ModifyDateTimeIfEquiped();
            }

            // The address is written as is. An empty or null value is not checked here.
            Set(ServerAddressNode, ServerAddress);
            Set(UseAsJackNode, UseAsJack);
        }
        #endregion

        #region Public properties
        /// <summary>
        /// Get or set the server address.
        /// </summary>
        public string ServerAddress { get; set; }

        /// <summary>
        /// Get or set whether the client uses the concurrent-licence server.
        /// </summary>
        public bool UseAsJack { get; set; }

        public IEnumerable<string> GetOcrProfiles()
        {
            return Enum.GetNames(typeof(OcrLanguage));
        }
        #endregion
    }
}
