using System.Windows;

namespace ZallaLor.Client.Ui.Common.Dialogs
{
    public static class ApplicationHelper
    {
        /// <summary>
        /// Shows the window modally over the application's main window when that is open, else
        /// centred on the screen (as when a host without a WPF application opens it).
        /// </summary>
        public static bool? ShowApplicationWindow(Window window)
        {
            var owner = Application.Current?.MainWindow;
            if (owner != null && owner != window && owner.IsVisible)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            return window.ShowDialog();
        }
    }
}
