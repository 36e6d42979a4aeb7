namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// The result of a window-closed message when the application should close.
    /// </summary>
    public class CloseSoftwareRequestedEvent
    {
    }
}
