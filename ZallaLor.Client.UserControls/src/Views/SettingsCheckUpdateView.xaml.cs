namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// The update dialog: versions, what is new, download with progress, install.
    /// </summary>
    public partial class SettingsCheckUpdateView
    {
        public SettingsCheckUpdateView()
        {
            InitializeComponent();
        }
    }
}
