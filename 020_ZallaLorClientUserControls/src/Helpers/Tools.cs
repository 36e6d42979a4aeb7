using System.Windows;
using System.Windows.Media;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Small UI tools of the screens: a plain message box (message first, then caption, as the callers pass them).
    /// </summary>
    public static class Tools
    {
        public static void ShowMessageBox(string message, string caption)
        {
            MessageBox.Show(message, caption, MessageBoxButton.OK);
        }

        /// <summary>
        /// The theme colour as text (#AARRGGBB).
        /// </summary>
        public static string GetThemeColorName()
        {
            return ThemeColorSource.GetThemeColor().ToString();
        }

        public static SolidColorBrush ToBrush(string colorName)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorName));
        }
    }
}
