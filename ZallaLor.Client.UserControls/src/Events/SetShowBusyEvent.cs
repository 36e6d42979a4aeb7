/*
 * An immutable message that turns a busy indicator on or off, optionally with text to display.
 */
namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when to set / reset busy status.
    /// </summary>
    public class SetShowBusyEvent
    {
        private readonly bool isBusy;
        private readonly string busyContent;

        public bool IsBusy => isBusy;
        public string BusyContent => busyContent;

        /// <summary>
        /// Leaves BusyContent null, so receivers get no text to show.
        /// </summary>
        public SetShowBusyEvent(bool isBusy) 
        {
            this.isBusy = isBusy;
        }

        public SetShowBusyEvent(bool isBusy, string busyContent)
        {
            this.isBusy = isBusy;
            this.busyContent = busyContent;
        }
    }
}
