namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised by the main view when it is about to be busy.
    /// </summary>
    public class ViewBusyEvent
    {
    }
}
