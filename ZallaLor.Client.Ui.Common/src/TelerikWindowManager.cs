using System.Collections.Generic;
using System.Windows;
using Caliburn.Micro;
using Telerik.Windows.Controls;

namespace ZallaLor.Client.Ui.Common
{
    /// <summary>
    /// Caliburn window manager that hosts a view model's view in a RadWindow, whose header follows
    /// the view model's DisplayName, and shows the Telerik alert dialog.
    /// </summary>
    public class TelerikWindowManager : WindowManager
    {
        protected override Window EnsureWindow(object model, object view, bool isDialog)
        {
            if (view is Window)
            {
                return base.EnsureWindow(model, view, isDialog);
            }

            var window = new RadWindow
            {
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterScreen
            };
            window.SetValue(View.IsGeneratedProperty, true);

            var owner = InferOwnerOf(window);
            if (owner != null)
            {
                window.Owner = owner;
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            if (model is IHaveDisplayName)
            {
                window.SetBinding(RadWindow.HeaderProperty, new System.Windows.Data.Binding(nameof(IHaveDisplayName.DisplayName)));
            }

            return window;
        }

        /// <summary>
        /// Shows a message with a single button; a null owner centres it on the screen.
        /// </summary>
        public static void Alert(string header, string content, Window owner = null, string okButtonContent = null)
        {
            RadWindow.Alert(new DialogParameters
            {
                Header = header,
                Content = content,
                Owner = owner,
                OkButtonContent = okButtonContent
            });
        }
    }
}
