/*
 * The counterpart of DeletePageEvent: it carries the thumbnail view model of the page whose
 * deletion is undone, fixed at construction.
 */
namespace ZallaLor.Client.UserControls.Events
{
    using ZallaLor.Client.UserControls.ViewModels;

    /// <summary>
    /// Raised when document is undone.
    /// </summary>
    public class UndoDeletePageEvent
    {
        private readonly CompositionThumbnailViewModel viewModel;

        public CompositionThumbnailViewModel ViewModel => viewModel;

        public UndoDeletePageEvent(CompositionThumbnailViewModel viewModel)
        {
            this.viewModel = viewModel;
        }
    }
}
