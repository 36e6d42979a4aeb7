using System.Windows;
using System.Windows.Media;

namespace ZallaLor.Client.Desktop
{
    public static class Constants
    {
        /// <summary>
        /// The colour of the application's "ThemeColor" brush; transparent black while none is set.
        /// </summary>
        public static Color GetCurrentColor()
        {
            return (Application.Current?.Resources["ThemeColor"] as SolidColorBrush)?.Color ?? default(Color);
        }
    }
}
