using System.Windows;
using System.Windows.Media;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// The colour of the application's "ThemeColor" brush (set by the desktop client's theme); the default colour
    /// while none is set.
    /// </summary>
    public static class ThemeColorSource
    {
        public static Color GetThemeColor()
        {
            return (Application.Current?.TryFindResource("ThemeColor") as SolidColorBrush)?.Color ?? default(Color);
        }
    }
}
