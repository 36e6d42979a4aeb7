using System.Windows;

namespace ZallaLor.Client.UserControls
{
    public static class TranslateExtensions
    {
        /// <summary>
        /// The text the application resources hold under the IDS_* key (src/Resources/Messages.xaml), with the
        /// arguments put into its {0}, {1}... places; the key itself where no text is found.
        /// </summary>
        public static string TranslateFormatted(this string key, params object[] args)
        {
            string text = Application.Current?.TryFindResource(key) as string ?? key;

            return args == null || args.Length == 0 ? text : string.Format(text, args);
        }
    }
}
