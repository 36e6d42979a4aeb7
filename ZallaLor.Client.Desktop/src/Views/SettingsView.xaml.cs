/*
 * Code-behind that builds the settings view from its XAML markup.
 */
namespace ZallaLor.Client.Desktop.Views
{
    public partial class SettingsView
    {
        public SettingsView()
        {
            InitializeComponent();
        }
    }
}
