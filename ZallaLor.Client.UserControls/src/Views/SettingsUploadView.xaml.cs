/*
 * Code-behind for the settings upload view that only builds its XAML-defined content, with no
 * extra logic.
 */
using ZallaLor.Client.UserControls.ViewModels;
using System.Windows;

namespace ZallaLor.Client.UserControls.Views
{
    public partial class SettingsUploadView
    {
        public SettingsUploadView()
        {
            InitializeComponent();
        }
    }
}
