/*
 * Carries the upload view model of a finished composition to listeners. The reference is set once
 * and cannot be replaced afterwards.
 */
namespace ZallaLor.Client.UserControls.Events
{
    using ZallaLor.Client.UserControls.ViewModels;

    /// <summary>
    /// Raised by ScanUserControlViewModel.TryComposingDocumentSelected once finished.
    /// </summary>
    public class ComposingFinished
    {
        public ComposingFinished(UploadDocumentViewModel viewModel)
        {
            ViewModel = viewModel;
        }

        public UploadDocumentViewModel ViewModel { get; }
    }
}
