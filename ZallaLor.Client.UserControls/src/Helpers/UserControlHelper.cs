using System.Linq;
using System.Windows;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// The window a dialog of a user control is shown over: the application's active window, else its main window.
    /// </summary>
    public static class UserControlHelper
    {
        public static Window GetParentWindow()
        {
            var application = Application.Current;
            return application?.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? application?.MainWindow;
        }
    }
}
