namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// One entry of the upload list (UploadDocumentViewModel).
    /// </summary>
    public partial class UploadDocumentView
    {
        public UploadDocumentView()
        {
            InitializeComponent();
        }
    }
}
