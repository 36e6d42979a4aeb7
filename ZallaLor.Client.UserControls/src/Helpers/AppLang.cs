/*
 * Exposes the profiles settings page's captions and its language choice as static properties,
 * which are evaluated again on each read and cached nowhere here. Culture keeps no value of its
 * own and passes straight through to QualetoLanguage.
 */
using ZallaLor.Client.UserControls.Properties;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Captions of the profiles settings page (read by name from Properties/Resources.resx like <see cref="Language"/>)
    /// and the interface language chosen there, kept by <see cref="QualetoLanguage"/>.
    /// </summary>
    public static class AppLang
    {
        public static string Culture
        {
            // Reading and writing both go through QualetoLanguage, so any storage or checking it
            // does applies to every use of Culture.
            get { return QualetoLanguage.GetLanguage(); }
            set { QualetoLanguage.SetLanguage(value); }
        }

        /// <summary>
        /// These Resources entries carry different names from the properties that expose them, for
        /// example EnterProfileNameAndTryAgain backs the "must be specified" caption.
        /// </summary>
        public static string profile_settings_CreateProfileTitle => Resources.CreateNewProfile;
        public static string profile_settings_CreateLabel => Resources.EnterProfileName;
        public static string profile_settings_ProfileNameMustBeSpecified => Resources.EnterProfileNameAndTryAgain;
        /// <summary>
        /// This caption and each language caption below all come from the same argument-free
        /// Language.Get() call, so they all yield whatever that call returns at the moment of
        /// reading.
        /// </summary>
        public static string profile_settings_ProfileAlreadyExists => Language.Get();
        public static string profile_settings_Language => Resources.Language;
        public static string profile_settings_ChangeLanguage => Resources.ChangeLanguageCaption;
        public static string profile_settings_LanguageEnglish => Language.Get();
        public static string profile_settings_LanguageFrench => Language.Get();
        public static string profile_settings_LanguageThai => Language.Get();
        public static string profile_settings_LanguageIndonesian => Language.Get();
        public static string profile_settings_LanguageItalian => Language.Get();
        public static string profile_settings_LanguageGerman => Language.Get();
        public static string profile_settings_LanguageVietnamese => Language.Get();
        public static string profile_settings_LanguageJapanese => Language.Get();
        public static string profile_settings_LanguageCambodian => Language.Get();
        public static string profile_settings_LanguagePortoguese => Language.Get();
        public static string profile_settings_LanguageRomanian => Language.Get();
        public static string profile_settings_LanguageChinese_HK => Language.Get();
        public static string profile_settings_LanguageChinese_CN => Language.Get();
        public static string profile_settings_LanguageSpaniard => Language.Get();
        public static string profile_settings_LanguageSpaniardMex => Language.Get();
        public static string profile_settings_LanguageTili_Tunisia => Language.Get();
    }
}
