using System.Windows;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Tells the user of an error: a message box with the title as caption and the details as text.
    /// </summary>
    public static class Notifier
    {
        public static void ShowError(string title, string message)
        {
            MessageBox.Show(string.IsNullOrEmpty(message) ? title : message, title ?? string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
