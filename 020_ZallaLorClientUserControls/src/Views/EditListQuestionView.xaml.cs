namespace ZallaLor.Client.UserControls.Views
{
    public partial class EditListQuestionView
    {
        /// <summary>
        /// Builds the edit-list question view; all layout and bindings come from the XAML.
        /// </summary>
        public EditListQuestionView()
        {
            InitializeComponent();
        }
    }
}
