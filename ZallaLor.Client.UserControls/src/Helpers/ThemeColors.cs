using System.Windows.Media;

namespace ZallaLor.Settings
{
    /// <summary>
    /// The client's theme colours that the thumbnails and hot-folder items bind to, and its title.
    /// </summary>
    public static class Global
    {
        public static string ApplicationTitle => ZallaLor.Client.UserControls.Properties.Resources.ApplicationTitle;

        public static SolidColorBrush NewBlue { get; } = new SolidColorBrush(Color.FromRgb(0x1E, 0x6F, 0xC8));
    }

    public static class SystemThemeProperties
    {
        public static SolidColorBrush ThemeColor => Global.NewBlue;
    }
}
