namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// The view Caliburn finds for RegisterClientViewModel.
    /// </summary>
    public partial class RegisterClientView
    {
        public RegisterClientView()
        {
            InitializeComponent();
        }
    }
}
