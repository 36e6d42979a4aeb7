using Caliburn.Micro;
using System.Windows.Media;
using ZallaLor.Settings;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// The client's theme colour for the settings pages. The theme is fixed (<see cref="SystemThemeProperties"/>),
    /// so a page only has its ThemeColor binding read once.
    /// </summary>
    public static class ClientSettingsHelper
    {
        public static Color GetThemeColor() => SystemThemeProperties.ThemeColor.Color;

        public static void AddThemeColor(PropertyChangedBase page, IEventAggregator eventAggregator) => page.NotifyOfPropertyChange("ThemeColor");
    }
}
