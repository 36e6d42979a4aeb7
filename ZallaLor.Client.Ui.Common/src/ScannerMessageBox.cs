using System.Windows;
using Caliburn.Micro;

namespace ZallaLor.Client.Ui.Common
{
    public static class ScannerMessageBox
    {
        /// <summary>
        /// Shows the message over the owner: a window, or the window of a view model's view; with
        /// neither it stands alone. The owner window's title is the caption.
        /// </summary>
        public static MessageBoxResult Show(object owner, string message)
        {
            var window = owner as Window;
            if (window == null && (owner as IViewAware)?.GetView() is DependencyObject view)
            {
                window = view as Window ?? Window.GetWindow(view);
            }

            return window != null
                ? MessageBox.Show(window, message, window.Title, MessageBoxButton.OK)
                : MessageBox.Show(message);
        }
    }
}
