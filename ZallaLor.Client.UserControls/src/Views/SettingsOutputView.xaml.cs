using System.Windows;
using ZallaLor.Client.UserControls.ViewModels;

namespace ZallaLor.Client.UserControls.Views
{
    public partial class SettingsOutputView
    {
        /// <summary>
        /// Builds the output settings view; once shown, it has its page load the connectors (the page loads them
        /// once).
        /// </summary>
        public SettingsOutputView()
        {
            InitializeComponent();
            Loaded += (sender, args) => (DataContext as SettingsOutputViewModel)?.InitializeConnectors?.Execute(null);
        }
    }
}
