/*
 * Loads processing profiles from XML into an observable list and writes them back on Save. The
 * loading constructor reads the child values of each "profiles" element into a profile object; if
 * there are none, it adds one default profile. Save clears the root, recreates the container and
 * writes one "profiles" element per list entry. The copy constructor runs the loading constructor
 * on an empty element first, then replaces the list with the other instance's list.
 */
using System.Collections.ObjectModel;
using System.Xml.Linq;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Common;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Settings
{
    /// <summary>
    /// Holds the processing profiles, stored as "profiles" children under a "profilessettings"
    /// element.
    /// </summary>
    public class ProfilesSettings : VersionXmlContainerBase, IProfilesSettings
    {
        public ProfilesSettings(XElement root):base(root)
        {
            RootName = "profilessettings";
            _crypto = new Crypto();
            _crypto.Key = "CRYPTO_KEY_PLACEHOLDER";
            
            // Without a root element the profile list stays null.
            if (RootElement == null)
                return;

            // Creating the list before any early return means a loaded instance has a list Save
            // can iterate, even when no profiles are stored.
            if (this.QualetoProfiles == null)
                this.QualetoProfiles = new ObservableCollection<QualetoProfileBase>();
                
            // Profiles are read from a "profilessettings" container under the root; Save writes
            // the same container and child names, so any rename must change both places.
            var profiles = XElementBase.GetElements(root, "profilessettings", "profiles");
            
            // With no stored profiles a single default profile is added and loading stops.
            if (profiles == null)
            {
                this.QualetoProfiles.Add(GetDefaultProfile());
                return;
            }

            foreach (var profile in profiles)
            {
                // This is only a second name for QualetoProfiles, so each add goes into the
                // property's collection.
                var profilesSetting = this.QualetoProfiles;
                    var profileSetting = new QualetoProfileBase();
                    profileSetting.ProfileName = XElementBase.GetValue(profile, "profilename");
                    // Template follows the profile name and uses the default profile name when the
                    // name is empty.
                    profileSetting.Template = XElementBase.GetValue(profile, "profilename") == string.Empty ? DefaultProfileName : XElementBase.GetValue(profile, "profilename");
                    profileSetting.ImageQuality = XElementBase.GetValue(profile, "imagequality");
                    // A missing "imagesperpage" reads as 0, which matches the default profile.
                    profileSetting.ImagesPerPage = XElementBase.GetValue<int>(profile, "imagesperpage", 0);
                    // The key is "autocutgif", not the property name; Save writes the same key.
                    profileSetting.AutocutMultipageGif = XElementBase.GetValue(profile, "autocutgif", false);
                    profileSetting.FileFormat = XElementBase.GetValue(profile, "fileformat");
                    profileSetting.LayoutFileName = XElementBase.GetValue(profile, "layoutfilename");
                    profileSetting.LoadLayout = XElementBase.GetValue(profile, "loadlayout", false);
                    profileSetting.SaveLayoutOnExit = XElementBase.GetValue(profile, "savelayoutonexit", false);
                    profileSetting.AudioVideoFolder = XElementBase.GetValue(profile, "audiovideofolder");
                    profileSetting.AudioVideoIndexes = XElementBase.GetValue(profile, "audiovideoindexes");
                    
                    // Profiles are appended in document order, so the list keeps the file's order.
                    profilesSetting.Add(profileSetting);
            }
        }

        // Get default profile
        private static QualetoProfileBase GetDefaultProfile()
        {
            var profileSetting = new QualetoProfileBase();
            // After a save and reload, this profile's Template becomes "$$$_DEFAULT", because the
            // loader copies the profile name into Template whenever the name is non-empty.
            profileSetting.ProfileName = "$$$_DEFAULT";
            profileSetting.Template = DefaultProfileName;
            profileSetting.ImageQuality = string.Empty;
            profileSetting.ImagesPerPage = 0;
            profileSetting.FileFormat = QualetoProfileBase.TiffFileFormat;
            profileSetting.AutocutMultipageGif = false;
            return profileSetting;
        }

        /// <summary>
        /// Chains to the loading constructor with an empty element, then sets the version.
        /// </summary>
        public ProfilesSettings() : this(new XElement("profilessettings"))
        {
            Version = "1.0";
        }

        /// <summary>
        /// Shares the other instance's profile collection rather than copying it.
        /// </summary>
        public ProfilesSettings(IProfilesSettings qualetoProfilesSettings) : this(new XElement("profilessettings"))
        {
            Version = "1.0";
            // This replaces the list built by the chained constructor, so that list is discarded.
            this.QualetoProfiles = qualetoProfilesSettings.QualetoProfiles;
        }

        /// <summary>
        /// Rebuilds the element from QualetoProfiles, which must be non-null here since it is
        /// iterated without a check.
        /// </summary>
        public void Save()
        {
            if (_crypto == null)
            {
                _crypto = new Crypto();
                _crypto.Key = "CRYPTO_KEY_PLACEHOLDER";
            }
            
            // Clearing first keeps repeated saves from appending duplicate children.
            this.RootElement?.RemoveNodes();

            XElementBase.Set(this.RootElement, "profilessettings", "profiles", string.Empty);
            // The container is looked up after the Set call above and is used without a null
            // check, so the Set call must come first.
            var node = XElementBase.GetElement(RootElement, "profilessettings");
            

            foreach (var profile in QualetoProfiles)
            {
                // Template and SelectedProfile are not written; Template is rebuilt from the
                // profile name on the next load.
                node.Add(new XElement("profiles",
                    new XElement("profilename", profile.ProfileName),
                    new XElement("imagequality", profile.ImageQuality),
                    new XElement("imagesperpage", profile.ImagesPerPage),
                    new XElement("fileformat", profile.FileFormat),
                    new XElement("autocutgif", profile.AutocutMultipageGif),
                    new XElement("layoutfilename", profile.LayoutFileName),
                    new XElement("loadlayout", profile.LoadLayout),
                    new XElement("savelayoutonexit", profile.SaveLayoutOnExit),
                    new XElement("audiovideofolder", profile.AudioVideoFolder),
                    new XElement("audiovideoindexes", profile.AudioVideoIndexes)));
            }
        }
       
        public ObservableCollection<QualetoProfileBase> QualetoProfiles { get; set; }
        /// <summary>
        /// Neither the loading constructor nor Save reads or writes this property, so it does not
        /// survive a save and reload.
        /// </summary>
        public QualetoProfileBase SelectedProfile { get; set; }
        private Crypto _crypto;
        /// <summary>
        /// The name is read from the resources on every access, not cached.
        /// </summary>
        public static string DefaultProfileName => Properties.Resources.DefaultProfileName;
    }
}
