namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when a window wih is submitted is closed.
    /// </summary>
    public class WindowClosedEvent
    {
        /// <summary>
        /// Starts as true. Each subscriber can only lower it, so one veto keeps the window open.
        /// </summary>
        public bool CanClose { get; private set; } = true;

        public string Message { get; private set; }

        /// <summary>
        /// CanClose is combined with AND, so once any subscriber passes false, later calls with
        /// true cannot undo it. Message is overwritten on every call, even with null, so only the
        /// last caller's message remains.
        /// </summary>
        public void SetCanClose(bool canClose, string message = null)
        {
            CanClose = CanClose && canClose;
            Message = message;
        }
    }
}
