namespace ZallaLor.Client.UserControls.Views
{
    public partial class SettingsInputView
    {
        /// <summary>
        /// Builds the input settings view; layout and bindings come from the XAML.
        /// </summary>
        public SettingsInputView()
        {
            InitializeComponent();
        }
    }
}
