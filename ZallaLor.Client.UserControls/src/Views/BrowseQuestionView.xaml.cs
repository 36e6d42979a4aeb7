namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// The view Caliburn finds for BrowseQuestionViewModel.
    /// </summary>
    public partial class BrowseQuestionView
    {
        public BrowseQuestionView()
        {
            InitializeComponent();
        }
    }
}
