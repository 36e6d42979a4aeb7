namespace ZallaLor.Client.UserControls.Views
{
    public partial class SettingsProfilesView
    {
        /// <summary>
        /// Builds the profiles settings view; layout and bindings come from the XAML.
        /// </summary>
        public SettingsProfilesView()
        {
            InitializeComponent();
        }
    }
}
