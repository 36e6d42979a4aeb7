using System.Windows;
using System.Windows.Media;

namespace ZallaLor.Client.Ui.Common
{
    /// <summary>
    /// The client's theme: the application resource that holds the accent brush of the default theme.
    /// </summary>
    public static class ThemeHelper
    {
        public const string DefaultTheme = "ThemeColor";
    }

    public static class WpfHelper
    {
        /// <summary>
        /// The accent brush the theme's resource holds in the running application; without one (no application, or
        /// the resource not set) the client's default blue.
        /// </summary>
        public static SolidColorBrush GetAccentColorBrush(string theme)
        {
            return Application.Current?.TryFindResource(theme) as SolidColorBrush
                ?? new SolidColorBrush(Color.FromRgb(0x1E, 0x6F, 0xC8));
        }
    }
}
