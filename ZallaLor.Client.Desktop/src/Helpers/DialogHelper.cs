using System.Windows;

namespace ZallaLor.Client.Desktop
{
    public static class DialogHelper
    {
        /// <summary>
        /// A message box with the title, the message and an OK button.
        /// </summary>
        public static void Alert(string title, string message)
        {
            MessageBox.Show(message, title, MessageBoxButton.OK, MessageBoxImage.Warning);
        }
    }
}
