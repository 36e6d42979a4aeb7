namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when any question control asks for a capture, after the specific UserControlEvent.
    /// </summary>
    public class AnyUserControlEvent
    {
    }
}
