/*
 * A message telling whether a close was cancelled. The flag is fixed at construction and defaults
 * to false.
 */
namespace ZallaLor.Client.UserControls.Events
{
    using ZallaLor.Client.UserControls.ViewModels;

    public class CloseEvent
    {
        #region Members

        private readonly bool wasCancelled;

        public bool WasCancelled => wasCancelled;

        #endregion

        #region Constructor


        public CloseEvent(bool cancelled = false)
        {
            wasCancelled = cancelled;
        }
        #endregion
    }
}
