/*
 * Reports a finished upload with its view model, an optional document manager and whether
 * composing failed. All three values are fixed at construction.
 */
namespace ZallaLor.Client.UserControls.Events
{
    using ZallaLor.Client.UserControls.Helpers;
    using ZallaLor.Client.UserControls.ViewModels;

    public class UploadFinishedEvent
    {
        #region Members

        private readonly UploadDocumentViewModel viewModel;
        private readonly DocumentManager documentManager;
        private readonly bool isCompositionFailed;

        #endregion

        #region Constructor

        /// <summary>
        /// A caller that passes only the view model produces a null DocumentManager and
        /// IsCompositionFailed set to false.
        /// </summary>
        public UploadFinishedEvent(UploadDocumentViewModel viewModel, DocumentManager documentManager = null, bool isCompositionFailed = false)
        {
            this.viewModel = viewModel;
            this.documentManager = documentManager;
            this.isCompositionFailed = isCompositionFailed;
        }

        #endregion

        public UploadDocumentViewModel ViewModel => viewModel;
        public DocumentManager DocumentManager => documentManager;
        public bool IsCompositionFailed => isCompositionFailed;
    }
}
