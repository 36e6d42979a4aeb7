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

        /// <summary>
        /// An image read from its bytes (a template's icon); null when there are none.
        /// </summary>
        public static ImageSource ToBitmapImage(this byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }

            var image = new System.Windows.Media.Imaging.BitmapImage();
            image.BeginInit();
            image.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
            image.StreamSource = new System.IO.MemoryStream(bytes);
            image.EndInit();
            image.Freeze();
            return image;
        }

        public static SolidColorBrush ToBrush(string colorName)
        {
            return new SolidColorBrush((Color)ColorConverter.ConvertFromString(colorName));
        }
    }
}
