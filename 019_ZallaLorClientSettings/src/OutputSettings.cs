using Qualeto.Connectors;
using System.Xml.Linq;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Common;
using ZallaLor.SystemTypes.Types;
using System;

namespace ZallaLor.Client.Settings
{
    /// <summary>
    /// Holds the server connection and the connectors for output, stored under the "outputsettings"
    /// element.
    /// </summary>
    public class OutputSettings : VersionXmlContainerBase, IOutputSettings
    {
        public OutputSettings(XElement root) : base(root)
        {
            RootName = RootNode;
            
            // Without a root only the port gets a default of 55000; every other value keeps its
            // type default.
            if (base.RootElement == null)
            {
                SvServerPort = 55000;
                return;
            }
            
            Version = "1.0";
            this.SvServerAddress = Element("svserveraddress");
            // Missing values default to port 55000, a 10 timeout and SSL on.
            this.SvServerPort = Element("svserverport", 55000);
            this.SvTimeout = Element("svconnectiontimeout", 10);
            this.SvUseSsl = GetValue("svusessl", true);
            // The key is spelled "hideopernbutton", matching HideOpenButtonNode; renaming it would
            // lose saved values.
            this.HideOpenButton = GetValue("hideopernbutton", false);
            this.AutoSelectedLastTemplate = GetValue("autoselectedlasttemplate", true);
            this.LastTemplateGuid = Element(nameof(LastTemplateGuid));
            // From here RootElement names the "connectors" child, not the settings root, which
            // base.RootElement still refers to.
            this.RootElement = XElementBase.GetElement(root, "connectors") ?? new XElement("connectors");
            this.ConnectorsContainer = (this.RootElement != null) ? new ConnectorsContainer(this.RootElement) : new ConnectorsContainer();
            this.Connectors = new Connectors();
        }
        
        /// <summary>
        /// Copies another instance, sharing its connectors element rather than cloning it.
        /// </summary>
        public OutputSettings(IOutputSettings outputSettings) : this(new XElement("outputsettings"))
        {
            Version = "1.0";
            
            if (outputSettings == null)
                throw new ArgumentNullException(paramName : "outputsettings");
            
            Version = "1.0";
            this.SvServerAddress = outputSettings.SvServerAddress;
            this.SvServerPort = outputSettings.SvServerPort;
            this.SvTimeout = outputSettings.SvTimeout;
            this.SvUseSsl = outputSettings.SvUseSsl;
            this.HideOpenButton = outputSettings.HideOpenButton;
            this.AutoSelectedLastTemplate = outputSettings.AutoSelectedLastTemplate;
            this.LastTemplateGuid = outputSettings.LastTemplateGuid;
            this.RootElement = outputSettings.RootElement;
            this.ConnectorsContainer = (this.RootElement != null) ? new ConnectorsContainer(this.RootElement) : new ConnectorsContainer();
        }

        public OutputSettings() : this( new XElement("outputsettings"))
        {
            Version = "1.0";
        }

        /// <summary>
        /// Save writes keys by property name, e.g. "SvServerPort", while loading reads lowercase
        /// names such as "svserverport".
        /// </summary>
        public void Save()
        {
            base.RootElement?.RemoveNodes();

            Set<string>(nameof(SvServerAddress), this.SvServerAddress);
            Set<int>(nameof(SvServerPort), this.SvServerPort);
            Set<int>(nameof(SvTimeout), this.SvTimeout);
            Set<bool>(nameof(SvUseSsl), this.SvUseSsl);
            Set<bool>(nameof(HideOpenButton), this.HideOpenButton);
            Set<bool>(nameof(AutoSelectedLastTemplate), this.AutoSelectedLastTemplate);
			Set<string>(nameof(LastTemplateGuid), this.LastTemplateGuid);
            // Puts the connectors element back under the root, since clearing the root above
            // detached it.
            base.RootElement.Add(this.RootElement);
        }

        public string SvServerAddress { get; set; }
        public int SvServerPort { get; set; }
        public int SvTimeout { get; set; }
        public bool SvUseSsl { get; set; }
        public bool HideOpenButton { get; set; }
        public bool AutoSelectedLastTemplate { get; set; }
        public XElement RootElement { get; set; }
        public IConnectors Connectors { get; set; }
        public global::Qualeto.Connectors.IConnectorsContainer ConnectorsContainer { get; set; }
        public string LastTemplateGuid { get; set; }
        
        public const string RootNode = "outputsettings";
        public const string SvServerAddressNode = "svserveraddress";
        public const string SvServerPortNode = "svserverport";
        public const string SvConnectionTimeoutNode = "svconnectiontimeout";
        public const string SvUseSslNode = "svusessl";
        public const string HideOpenButtonNode = "hideopernbutton";
    }
}
