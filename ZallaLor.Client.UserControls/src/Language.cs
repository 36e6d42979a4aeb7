/*
 * Each property's getter calls Get with no argument, so the compiler passes that property's own
 * name as the resource key, and both classes share this one lookup through their static Instance
 * objects.
 */
using System.Runtime.CompilerServices;
using ZallaLor.Client.UserControls.Properties;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// The client's localised messages, read by name from Properties/Resources.resx in the current UI culture.
    /// </summary>
    public sealed class Language
    {
        public static Language Instance { get; } = new Language();

        /// <summary>
        /// Renaming a property changes the key it looks up, so each property must keep the name of
        /// its resource entry.
        /// </summary>
        public string CommonStatusReady => Get();
        public string CommonErrStatusCode503 => Get();
        public string MainWindow2SessionTimeOut => Get();
        public string MainWindow2Session3Find0Screens => Get();
        public string MainWindow9Session3Scanning1 => Get();
        public string Please_install_the_language_from_the_ProgramData_OCR4_Folder => Get();
        public string Template_is_Offline_according_to_the_Cloud_Server_To_select_it_Go_Online_again => Get();

        internal static string Get([CallerMemberName] string name = null)
        {
            // A name with no entry in the resources gives null, not an error.
            return Resources.ResourceManager.GetString(name, Resources.Culture);
        }
    }

    /// <summary>
    /// Messages shared by the client's windows, read like <see cref="Language"/>.
    /// </summary>
    public sealed class LanguageWindowsCommon
    {
        public static LanguageWindowsCommon Instance { get; } = new LanguageWindowsCommon();

        /// <summary>
        /// Language.Get still receives this property's name, because the caller attribute takes the
        /// name of the calling member.
        /// </summary>
        public string WarningError => Language.Get();
        public string WarningServiceMode => Language.Get();
        public string SessionLogoutError => Language.Get();
        public string StatusNoConnectionToServer => Language.Get();
    }
}
