/*
 * Reports the status bar tab view model whose lifetime ran out, so a listener can act on that tab.
 * The reference is fixed at construction.
 */
namespace ZallaLor.Client.UserControls.Events
{
    using ZallaLor.Client.UserControls.ViewModels.Statusbar;

    /// <summary>
    /// Raised when a StatusbarTab's lifetime laps.
    /// </summary>
    public class StatusbarTabLifetimeLapsed
    {
        private readonly StatusbarTabViewModel viewModel;

        public StatusbarTabViewModel ViewModel => viewModel;

        public StatusbarTabLifetimeLapsed(StatusbarTabViewModel viewModel)
        {
            this.viewModel = viewModel;
        }
    }
}
