namespace ZallaLor.Client.UserControls.Properties
{
    /// <summary>
    /// Application settings of the TWAIN profile reader: where the Kyocera and Canon drivers keep
    /// their profiles and the tag names of their registration list (INI) and profile list (XML).
    /// </summary>
    [global::System.Configuration.SettingsProviderAttribute(typeof(global::System.Configuration.LocalFileSettingsProvider))]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default => defaultInstance;

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Kyocera\KM_TWAIN")]
        public string KyoceraSettingFolder => (string)this[nameof(KyoceraSettingFolder)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("KMSCNTOOL")]
        public string KyoceraProfileFolder => (string)this[nameof(KyoceraProfileFolder)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("KDSTWAIN")]
        public string KyoceraProfileFolderNew => (string)this[nameof(KyoceraProfileFolderNew)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("RegList.ini")]
        public string KyoceraRegListFile => (string)this[nameof(KyoceraRegListFile)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("AccessName")]
        public string KyoceraAccessNameTag => (string)this[nameof(KyoceraAccessNameTag)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ListFile")]
        public string KyoceraListFileTag => (string)this[nameof(KyoceraListFileTag)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LastFile")]
        public string KyoceraLastFileTag => (string)this[nameof(KyoceraLastFileTag)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Profile")]
        public string KyoceraProfileTag => (string)this[nameof(KyoceraProfileTag)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Name")]
        public string KyoceraProfileNameTag => (string)this[nameof(KyoceraProfileNameTag)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Capabilities")]
        public string KyoceraProfileListTag => (string)this[nameof(KyoceraProfileListTag)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ConfigId")]
        public string KyoceraProfileIdTag => (string)this[nameof(KyoceraProfileIdTag)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Model")]
        public string KyoceraProfileModelTag => (string)this[nameof(KyoceraProfileModelTag)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute(@"Canon Electronics\Scanner drivers")]
        public string CanonProfilesFolder => (string)this[nameof(CanonProfilesFolder)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("*")]
        public string CanonProfilesExtension => (string)this[nameof(CanonProfilesExtension)];

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("preference.dat")]
        public string CanonScanListFile => (string)this[nameof(CanonScanListFile)];
    }
}
