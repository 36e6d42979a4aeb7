using System.Windows;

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
    }
}
