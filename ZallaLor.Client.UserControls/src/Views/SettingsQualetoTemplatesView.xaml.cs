namespace ZallaLor.Client.UserControls.Views
{
    public partial class SettingsQualetoTemplatesView
    {
        /// <summary>
        /// Builds the Qualeto templates settings view; layout and bindings come from the XAML.
        /// </summary>
        public SettingsQualetoTemplatesView()
        {
            InitializeComponent();
        }
    }
}
