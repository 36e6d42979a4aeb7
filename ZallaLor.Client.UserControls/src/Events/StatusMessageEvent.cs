namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised by the questions panel to show (true, with its message) or clear (false) a busy status message.
    /// </summary>
    public class StatusMessageEvent
    {
        public bool IsBusy { get; }
        public string Message { get; }

        public StatusMessageEvent(bool isBusy, string message = null)
        {
            IsBusy = isBusy;
            Message = message;
        }
    }
}
