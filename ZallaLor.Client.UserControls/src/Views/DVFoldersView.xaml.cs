namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// The view Caliburn finds for DVFoldersViewModel: the connector's folders, the chosen path and reload.
    /// </summary>
    public partial class DVFoldersView
    {
        public DVFoldersView()
        {
            InitializeComponent();
        }
    }
}
