namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Locks (true, with the message to show) or frees (false) the user interface while the scanner works.
    /// </summary>
    public class GuiAccessEvent
    {
        public bool IsLocked { get; }
        public string Message { get; }

        public GuiAccessEvent(bool isLocked, string message = null)
        {
            IsLocked = isLocked;
            Message = message;
        }
    }
}
