namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Texts of the update dialog, read by name from Properties/Resources.resx like <see cref="Language"/>.
    /// </summary>
    public static class SettingsUiMessages
    {
        public static string SettingsCheckUpdateViewModel_DisplayName => Language.Get();
        public static string SettingsCheckUpdateViewModel_Download_Downloadcompleted => Language.Get();
        public static string SettingsCheckUpdateViewModel_Download_Downloadcancelled => Language.Get();
        public static string SettingsCheckUpdateViewModel_Cancel_Question => Language.Get();
        public static string SettingsCheckUpdateViewModel_Cancel_Title => Language.Get();
        public static string SettingsCheckUpdateViewModel_DownloadCaption => Language.Get();
        public static string SettingsCheckUpdateViewModel_InstallCaption => Language.Get();
        public static string SettingsCheckUpdateViewModel_WhatsNew => Language.Get();

        /// <summary>The progress line with the percentage downloaded.</summary>
        public static string SettingsCheckUpdateViewModel_Download_Progress(string percentage)
        {
            return string.Format(Language.Get(), percentage);
        }
    }
}

namespace SelectPage
{
    using global::ZallaLor.Client.UserControls;

    /// <summary>
    /// Texts of the download-folder choice and the version captions of the update dialog.
    /// </summary>
    public static class SelectPage
    {
        public static string Server_Windows_reference => Language.Get();
        public static string Server_Windows_title => Language.Get();
        public static string Server_New_Version => Language.Get();
        public static string Client_current_Version => Language.Get();
    }
}
