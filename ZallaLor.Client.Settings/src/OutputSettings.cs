/*
 * Holds the client's output settings: server connection values, a few UI flags, the last chosen
 * template and a connectors subtree. The element constructor reads the values from an
 * outputsettings element and wraps its connectors child in XmlConnectors. Save clears the element,
 * writes the values back and reattaches the connectors subtree. TransferToAllUserProfile pulls
 * these values from a user's file, and SaveSettingsToFile adds the all-users keys and writes the
 * result under a named mutex.
 */
using Qualeto.Connectors;
using System.Xml.Linq;
using ZallaLor.Client.Settings.Classes;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Common;
using System;
using System.Threading;

namespace ZallaLor.Client.Settings
{
    public class OutputSettings : VersionXmlContainerBase, IOutputSettings
    {
        public OutputSettings(XElement root) : base(root)
        {
            RootName = RootNode;
            
            // With no root, only the port default of 55000 is set; all other values keep their
            // type defaults, so SvUseSsl and AutoSelectedLastTemplate are false here rather than
            // the true defaults used below.
            if (base.RootElement == null)
            {
                SvServerPort = 55000;
                return;
            }
            
            Version = "1.0";
            this.SvServerAddress = Element("svserveraddress");
            this.SvServerPort = Element("svserverport", 55000);
            // Defaults for missing keys are port 55000, timeout 10, SSL on and auto-select of the
            // last template on.
            this.SvTimeout = Element("svconnectiontimeout", 10);
            this.SvUseSsl = GetValue("svusessl", true);
            this.HideOpenButton = GetValue("hideopernbutton", false);
            this.AutoSelectedLastTemplate = GetValue("autoselectedlasttemplate", true);
            this.ShowLoggedInAs = GetValue(ShowLoggedInAsNode, false);
            this.LastTemplateGuid = Element(nameof(LastTemplateGuid));
            // This class's own RootElement holds only the connectors child, while the whole
            // document stays in base.RootElement; a missing child is replaced by a new, detached
            // connectors element.
            this.RootElement = XElementBase.GetElement(root, "connectors") ?? new XElement("connectors");
            this.ConnectorsContainer = new ConnectorsContainer();
            this.Connectors = new XmlConnectors(this.RootElement);
        }
        
        /// <summary>
        /// outputSettings is checked only after the chained constructor has run. The connectors
        /// element is taken over by reference, ConnectorsContainer is a new one, and Connectors
        /// stays as the chained constructor built it.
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
            this.ShowLoggedInAs = outputSettings.ShowLoggedInAs;
            this.LastTemplateGuid = outputSettings.LastTemplateGuid;
            this.RootElement = outputSettings.RootElement;
            this.ConnectorsContainer = new ConnectorsContainer();
        }

        public OutputSettings() : this( new XElement("outputsettings"))
        {
            Version = "1.0";
        }

        /// <summary>
        /// Save writes the keys under the lowercase names the constructor reads, e.g. "svserverport".
        /// </summary>
        public void Save()
        {
            base.RootElement?.RemoveNodes();

            Set<string>(SvServerAddressNode, this.SvServerAddress);
            Set<int>(SvServerPortNode, this.SvServerPort);
            Set<int>(SvConnectionTimeoutNode, this.SvTimeout);
            Set<bool>(SvUseSslNode, this.SvUseSsl);
            Set<bool>(HideOpenButtonNode, this.HideOpenButton);
            Set<bool>("autoselectedlasttemplate", this.AutoSelectedLastTemplate);
            Set<bool>(ShowLoggedInAsNode, this.ShowLoggedInAs);
			// The key is the property name itself, "LastTemplateGuid", as in the constructor, so
			// renaming the property changes the stored key.
			Set<string>(nameof(LastTemplateGuid), this.LastTemplateGuid);
            // RemoveNodes above also detaches the connectors element, which survives only because
            // this.RootElement still refers to it; this Add puts it back as a child.
            base.RootElement.Add(this.RootElement);
        }

        public string SvServerAddress { get; set; }
        public int SvServerPort { get; set; }
        public int SvTimeout { get; set; }
        public bool SvUseSsl { get; set; }
        public bool HideOpenButton { get; set; }
        public bool AutoSelectedLastTemplate { get; set; }
        public bool ShowLoggedInAs { get; set; }
        public XElement RootElement { get; set; }
        public IConnectors Connectors { get; set; }
        public global::Qualeto.Connectors.IConnectorsContainer ConnectorsContainer { get; set; }
        public string LastTemplateGuid { get; set; }
        /// <summary>
        /// LastTemplateSelected, GroupType, CompositionMode and UploadingMethod are not read by the
        /// constructors and not written by Save.
        /// </summary>
        public int LastTemplateSelected { get; set; }
        public string GroupType { get; set; }
        public int CompositionMode { get; set; }
        public Enums.UploadingMethod UploadingMethod { get; set; }
        
        /// <summary>
        /// Takes the server settings and the connectors from the user's output settings file
        /// (UserSettingsPath), so they can be saved for all users; the values set on this instance
        /// for the all-users file are kept.
        /// </summary>
        public void TransferToAllUserProfile()
        {
            // The user's file is read with FileMutex passed in, the same lock used when the file
            // is written; ConnectorsContainer is not taken over.
            var userSettings = new OutputSettings(SettingsFileHelper.GetRootElement(UserSettingsPath, FileMutex));

            this.SvServerAddress = userSettings.SvServerAddress;
            this.SvServerPort = userSettings.SvServerPort;
            this.SvTimeout = userSettings.SvTimeout;
            this.SvUseSsl = userSettings.SvUseSsl;
            this.HideOpenButton = userSettings.HideOpenButton;
            this.AutoSelectedLastTemplate = userSettings.AutoSelectedLastTemplate;
            this.ShowLoggedInAs = userSettings.ShowLoggedInAs;
            this.LastTemplateGuid = userSettings.LastTemplateGuid;
            this.RootElement = userSettings.RootElement;
            this.Connectors = userSettings.Connectors;
        }

        /// <summary>
        /// Saves the settings, with the values of the all-users file, to the given file under the
        /// lock the output settings file is written with.
        /// </summary>
        public void SaveSettingsToFile(string fileName)
        {
            Save();

            // These all-users keys are written only here, after Save has cleared the element, and
            // the constructor does not read them back.
            Set<string>(ApplicationNameNode, this.ApplicationName);
            Set<string>(CompanyNode, this.Company);
            Set<bool>(UserDataNode, this.UserData);
            Set<bool>(ImageQualityNode, this.ImageQuality);
            Set<bool>(OutputFolderNode, this.OutputFolder);
            Set<string>(FileNameNode, this.FileName);
            Set<string>(ScannedImageLastPathNode, this.ScannedImageLastPath);

            // Creates any missing folders on the parent of the full path, e.g. for
            // "C:\Data\Out\settings.xml" it creates C:\Data\Out if it is absent; a relative name
            // resolves against the current directory.
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(fileName)));
            SettingsFileHelper.SaveContainer(fileName, FileMutex, base.RootElement);
        }

        /// <summary>
        /// The user's output settings file that TransferToAllUserProfile reads.
        /// </summary>
        public string UserSettingsPath { get; set; }
        public string ApplicationName { get; set; }
        public string Company { get; set; }
        public bool UserData { get; set; }
        public bool ImageQuality { get; set; }
        public bool OutputFolder { get; set; }
        public string FileName { get; set; }
        public string ScannedImageLastPath { get; set; }

        /// <summary>
        /// The lock PersistOutputSettings takes on the output settings file.
        /// </summary>
        static readonly Mutex FileMutex = new Mutex(false, $"{SystemTypes.Properties.Resources.OutputSettingsPath}Mutex");

        public const string ApplicationNameNode = "applicationname";
        public const string CompanyNode = "company";
        public const string UserDataNode = "userdata";
        public const string ImageQualityNode = "imagequality";
        public const string OutputFolderNode = "outputfolder";
        public const string FileNameNode = "filename";
        public const string ScannedImageLastPathNode = "scannedimagelastpath";

        public const string RootNode = "outputsettings";
        public const string SvServerAddressNode = "svserveraddress";
        public const string SvServerPortNode = "svserverport";
        public const string SvConnectionTimeoutNode = "svconnectiontimeout";
        public const string SvUseSslNode = "svusessl";
        /// <summary>
        /// The key spelling "hideopernbutton" is what the constructor reads and Save writes, so
        /// both places must keep this exact string.
        /// </summary>
        public const string HideOpenButtonNode = "hideopernbutton";
        public const string ShowLoggedInAsNode = "showloggedinas";
    }
}
