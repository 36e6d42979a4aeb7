namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// The view Caliburn finds for ConnectorQuestionViewModel.
    /// </summary>
    public partial class ConnectorQuestionView
    {
        public ConnectorQuestionView()
        {
            InitializeComponent();
        }
    }
}
