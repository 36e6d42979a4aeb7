/*
 * Code-behind for the settings info view that builds its content and then sets up its busy
 * indicator.
 */
using ZallaLor.Client.UserControls.ViewModels;
using System.Windows;
using System.Windows.Interop;
using ZallaLor.Client.Networking;

namespace ZallaLor.Client.UserControls.Views
{
    public partial class SettingsInfoView
    {
        public SettingsInfoView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates the BusyIndicator element.
            BusyIndicatorConfigurer.Configure(BusyIndicator, 1);
        }
    }
}
