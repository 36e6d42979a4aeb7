/*
 * Loads scanning and hot-folder input settings from an inputsettings XML element into properties,
 * and writes them back into that element on Save. The element constructor reads each value by key
 * name and Save clears the element and writes every key again under the same names, so a key
 * renamed in one place must be renamed in the other. Hot folders are kept as hotfolder children of
 * a hotfolders element. The other settings are single values, with the two excluded lists stored
 * as semicolon-joined text. ReadSettings loads the persisted copy through PersistInputSettings on
 * a worker thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using System.Threading.Tasks;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Settings.Persistence;
using ZallaLor.Common;
using Guid = System.Guid;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Settings
{
    public class InputSettings : VersionXmlContainerBase, IInputSettings
    {
        /// <summary>
        /// Chains to the element constructor with an empty inputsettings element, so that
        /// constructor runs its full read path against no stored values before Version is set.
        /// </summary>
        public InputSettings() : this(new XElement("inputsettings"))
        {
            Version = "1.0";
        }

        public InputSettings(XElement root) : base(root)
        {
            RootName = "inputsettings";
            _crypto = new Crypto();
            _crypto.Key = "CRYPTO_KEY_PLACEHOLDER";

            // A null root ends construction here: HotFolders stays null and every other property
            // keeps its type default (false, 0 or null).
            if (RootElement == null)
                return;

            if (HotFolders == null)
                this.HotFolders = new ObservableCollection<HotFolderBase>();

            // A null result, not an empty one, is what triggers the single default folder below;
            // an empty list adds no folders at all.
            var hotFolders = XElementBase.GetElements(root, "hotfolders", "hotfolder");

            if (hotFolders == null)
            {
                HotFolders.Add(GetDefaultHotFolder());
            }
            else
            {
                foreach (var element in hotFolders)
                {
                    // Each hotfolder element maps to one HotFolderBase, with "auto" feeding
                    // IsEnabled and "includedextensions" feeding AutoLoadFilter. The path value
                    // fills both AutoLoadFolder and Location, except that an empty path gives
                    // Location the resource default: path "" yields Location =
                    // DefaultHotFolderName, while path "D:\Scans" yields "D:\Scans" for both.
                    // Boolean keys pass false as their default.
                    HotFolders.Add(new HotFolderBase() { HotFolderName = XElementBase.GetValue(element, "name"), AutoLoadFolder = XElementBase.GetValue(element, "path"), Location = XElementBase.GetValue(element, "path") == string.Empty ? DefaultHotFolderName : XElementBase.GetValue(element, "path"), IsEnabled = XElementBase.GetValue(element, "auto", false), Async = XElementBase.GetValue(element, "async", false), ExcludedExtensions = XElementBase.GetValue(element, "excludedextensions"), AutoLoadFilter = XElementBase.GetValue(element, "includedextensions"), ScanEnabled = XElementBase.GetValue(element, "scanenabled", false), IsRetain = XElementBase.GetValue(element, "isretain", false), Daily = XElementBase.GetValue(element, "daily", false), Weekly = XElementBase.GetValue(element, "weekly", false), Monthly = XElementBase.GetValue(element, "monthly", false), Delete = XElementBase.GetValue(element, "delete", false), Rename = XElementBase.GetValue(element, "rename", false), DestinationPath = XElementBase.GetValue(element, "destinationpath"), Scripts = XElementBase.GetValue(element, "scripts") }
                    );
                }
            }

            AutoSelectTwainSourceEnabled = GetValue(name : "autoselect", defaultValue: false);
            TwainSource = Element("twainsource");
            // SuppressDriverUi is stored under the key "enableautoscan", and Save writes it back
            // under that same key.
            SuppressDriverUi = GetValue("enableautoscan", false);
            SourceId = Element("sourceid", 0);
            ExecFileName = Element("execfilename");
            ImageFileFormat = Element("imagefileformat");
            UseDeviceCapabilities = GetValue("usedevicecapabilities", false);
            DefaultOrScanProfiles = GetValue("defaultorscanprofile", false);
            ScanSize = Element("scansizeprofile");
            ScanResolution = Element("scanresolutionprofile");
            ScanOrientation = Element("scanorientationprofile");
            ScanSides = Element("scansidesprofile");
            ScanColor = Element("scancolorprofile");
            ScanType = Element("scantype");
            UseADF = GetValue("useadf", false);
            OutlookPluginExcludedExtensions = Element("outlookpluginexcludedextensions");
            OutlookPluginExcludedFiles = Element("outlookpluginexcludedfiles");
            // The semicolon list becomes an array, e.g. "C:\Temp;C:\Cache" gives ["C:\Temp",
            // "C:\Cache"]; a missing value stays null through ?. and Save writes null back for it.
            ExcludedDirectories = Element("excludeddirectories")?.Split(';');
            // Not "excludedextensions": that name is a hot folder's child, which the lookup would find too.
            ExcludedExtensions = Element("excludedscanextensions")?.Split(';');
            InputMethodIsCamera = GetValue("inputmethodiscamera", false);
            ClearCompositionAfterSave = GetValue("clearcompositionaftersave", false);
            LastFileOpenLocation = Element("lastfileopenlocation");
            TargetFolder = Element("targetfolder");
            MultiPageScanningLegacySources = Element("multipagescanninglegacy");
        }

        // Get default hotfoler settings
        private static HotFolderBase GetDefaultHotFolder()
        {
            // Used when no hotfolders list is stored: the name is a new GUID in braces ("B") form,
            // and the folder is disabled with no filters and the resource default Location.
            var guid = Guid.NewGuid();

            return new HotFolderBase()
            {
                IsEnabled = false,
                HotFolderName = guid.ToString("B"),
                AutoLoadFolder = @"$SOURCE\SourceFolder_{guid}",
                Location = DefaultHotFolderName,
                Async = false,
                ExcludedExtensions = string.Empty,
                AutoLoadFilter = string.Empty,
                ScanEnabled = false,
                IsRetain = false
            };
        }

        /// <summary>
        /// Copies each listed property from another settings object after chaining to the
        /// empty-element constructor; inputSettings must not be null, as its members are read
        /// without a check.
        /// </summary>
        public InputSettings(IInputSettings inputSettings) : this(new XElement("inputsettings"))
        {
            Version = "1.0";

            // Reference values are assigned, not cloned: the HotFolders collection and the two
            // excluded arrays end up shared with the source, so changes made through either object
            // show in both.
            HotFolders = inputSettings.HotFolders;
            AutoSelectTwainSourceEnabled = inputSettings.AutoSelectTwainSourceEnabled;
            TwainSource = inputSettings.TwainSource;
            SuppressDriverUi = inputSettings.SuppressDriverUi;
            SourceId = inputSettings.SourceId;
            ExecFileName = inputSettings.ExecFileName;
            ImageFileFormat = inputSettings.ImageFileFormat;
            ScanSize = inputSettings.ScanSize;
            ScanResolution = inputSettings.ScanResolution;
            ScanOrientation = inputSettings.ScanOrientation;
            ScanSides = inputSettings.ScanSides;
            ScanColor = inputSettings.ScanColor;
            ScanType = inputSettings.ScanType;
            UseADF = inputSettings.UseADF;
            UseDeviceCapabilities = inputSettings.UseDeviceCapabilities;
            DefaultOrScanProfiles = inputSettings.DefaultOrScanProfiles;
            OutlookPluginExcludedExtensions = inputSettings.OutlookPluginExcludedExtensions;
            OutlookPluginExcludedFiles = inputSettings.OutlookPluginExcludedFiles;
            ExcludedDirectories = inputSettings.ExcludedDirectories;
            ExcludedExtensions = inputSettings.ExcludedExtensions;
            InputMethodIsCamera = inputSettings.InputMethodIsCamera;
            ClearCompositionAfterSave = inputSettings.ClearCompositionAfterSave;
            LastFileOpenLocation = inputSettings.LastFileOpenLocation;
            TargetFolder = inputSettings.TargetFolder;
            MultiPageScanningLegacySources = inputSettings.MultiPageScanningLegacySources;
        }

        /// <summary>
        /// Rebuilds the inputsettings element from the current properties; _crypto is recreated
        /// with the constructor's setup if it is null.
        /// </summary>
        public void Save()
        {
            if (_crypto == null)
            {
                _crypto = new Crypto();
                _crypto.Key = "CRYPTO_KEY_PLACEHOLDER";
            }

            // Clearing first drops keys and hot folders that are no longer in the properties, so
            // the element holds only what is written below.
            this.RootElement?.RemoveNodes();

            // The empty hotfolders container is created first and then looked up, so each folder
            // can be appended to it as a child.
            XElementBase.Set(this.RootElement, "hotfolders", "hotfolder", string.Empty);
            var node = XElementBase.GetElement(RootElement, "hotfolders");

            if (HotFolders != null)
            {
                foreach (var folder in HotFolders)
                {
                    // Child order differs from the constructor's read order, which does not matter
                    // because values are found by name; Location is not written, since it is
                    // rebuilt from path on load. LINQ to XML writes the booleans as "true" or
                    // "false".
                    node.Add(new XElement("hotfolder",
                        new XElement("name", folder.HotFolderName),
                        new XElement("path", folder.AutoLoadFolder),
                        new XElement("auto", folder.IsEnabled),
                        new XElement("async", folder.Async),
                        new XElement("excludedextensions", folder.ExcludedExtensions),
                        new XElement("scanenabled", folder.ScanEnabled),
                        new XElement("includedextensions", folder.AutoLoadFilter),
                        new XElement("isretain", folder.IsRetain),
                        new XElement("daily", folder.Daily),
                        new XElement("weekly", folder.Weekly),
                        new XElement("monthly", folder.Monthly),
                        new XElement("delete", folder.Delete),
                        new XElement("rename", folder.Rename),
                        new XElement("destinationpath", folder.DestinationPath),
                        new XElement("scripts", folder.Scripts)));
                }
            }

            Set("autoselect", AutoSelectTwainSourceEnabled);
            Set("twainsource", TwainSource);
            Set("enableautoscan", SuppressDriverUi);
            Set("sourceid", SourceId);
            Set("execfilename", ExecFileName);
            Set("imagefileformat", ImageFileFormat);
            Set("usedevicecapabilities", UseDeviceCapabilities);
            Set("defaultorscanprofile", DefaultOrScanProfiles);
            Set("scansizeprofile", ScanSize);
            Set("scanresolutionprofile", ScanResolution);
            Set("scanorientationprofile", ScanOrientation);
            Set("scansidesprofile", ScanSides);
            Set("scancolorprofile", ScanColor);
            Set("scantype", ScanType);
            Set("useadf", UseADF);
            Set("outlookpluginexcludedextensions", OutlookPluginExcludedExtensions);
            Set("outlookpluginexcludedfiles", OutlookPluginExcludedFiles);
            // Joining with ';' lets the constructor's Split restore the array; an entry that
            // itself contains ';' comes back split, e.g. ["a;b"] reloads as ["a", "b"].
            Set("excludeddirectories", ExcludedDirectories == null ? null : string.Join(";", ExcludedDirectories));
            Set("excludedscanextensions", ExcludedExtensions == null ? null : string.Join(";", ExcludedExtensions));
            Set("inputmethodiscamera", InputMethodIsCamera);
            Set("clearcompositionaftersave", ClearCompositionAfterSave);
            Set("lastfileopenlocation", LastFileOpenLocation);
            Set("targetfolder", TargetFolder);
            Set("multipagescanninglegacy", MultiPageScanningLegacySources);
        }

        private Crypto _crypto;

        public ObservableCollection<HotFolderBase> HotFolders { get; set; }
        public bool AutoSelectTwainSourceEnabled { get; set; }
        public string TwainSource { get; set; }
        public bool SuppressDriverUi { get; set; }
        public int SourceId { get; set; }
        public string ExecFileName { get; set; }
        public string ImageFileFormat { get; set; }
        public bool UseDeviceCapabilities { get; set; }
        public bool DefaultOrScanProfiles { get; set; }
        public string ScanSize { get; set; }
        public string ScanResolution { get; set; }
        public string ScanOrientation { get; set; }
        public string ScanSides { get; set; }
        public string ScanColor { get; set; }
        public bool UseADF { get; set; }
        public string ScanType { get; set; }
        public string OutlookPluginExcludedExtensions { get; set; }
        public string OutlookPluginExcludedFiles { get; set; }
        public string[] ExcludedDirectories { get; set; }
        public string[] ExcludedExtensions { get; set; }
        public bool InputMethodIsCamera { get; set; }
        public bool ClearCompositionAfterSave { get; set; }

        /// <summary>
        /// Runs on the thread pool: if the persisted input settings exist, the stored instance is
        /// returned, otherwise the task yields this object unchanged.
        /// </summary>
        public Task<IInputSettings> ReadSettings()
        {
            var persistence = new PersistInputSettings();
            return Task.Run(() => persistence.Exists ? persistence.GetInstance() : this);
        }
        public string LastFileOpenLocation { get; set; }
        public string TargetFolder { get; set; }
        public string MultiPageScanningLegacySources { get; set; }

        /// <summary>
        /// True only for a non-empty source found exactly in the semicolon list, compared
        /// case-sensitively: with "ScannerA;ScannerB", "ScannerB" gives true, while "scannerb" or
        /// "" gives false. A null list counts as empty.
        /// </summary>
        public bool MultiPageScanningLegacy(string twainSource) =>
            !string.IsNullOrEmpty(twainSource) && (MultiPageScanningLegacySources ?? string.Empty).Split(';').Contains(twainSource);

        /// <summary>
        /// Read from the project resources on each access; it serves as Location for the default
        /// folder and for any stored folder with an empty path.
        /// </summary>
        public static string DefaultHotFolderName => Properties.Resources.DefaultHotFolder;
    }
}
