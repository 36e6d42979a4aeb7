/*
 * Code-behind for the update-available window that builds its content and fixes the window's size
 * so the user cannot resize it.
 */
using ZallaLor.Client.UserControls.ViewModels;
using System.Windows;

namespace ZallaLor.Client.UserControls.Views
{
    public partial class SettingsUpdateAvailableView
    {
        public SettingsUpdateAvailableView()
        {
            InitializeComponent();
            ResizeMode = ResizeMode.NoResize;
        }
    }
}
