/*
 * Carries the thumbnail view model of a deleted page, so subscribers can tell which page is
 * affected. The reference is fixed at construction.
 */
namespace ZallaLor.Client.UserControls.Events
{
    using ZallaLor.Client.UserControls.ViewModels;

    /// <summary>
    /// Raised when page(s) is/are deleted.
    /// </summary>
    public class DeletePageEvent
    {
        private readonly CompositionThumbnailViewModel viewModel;

        public CompositionThumbnailViewModel ViewModel => viewModel;

        public DeletePageEvent(CompositionThumbnailViewModel viewModel)
        {
            this.viewModel = viewModel;
        }
    }
}
