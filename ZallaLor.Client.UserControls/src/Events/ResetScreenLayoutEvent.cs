namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when screen layout is supposed to be reset.
    /// </summary>
    public class ResetScreenLayoutEvent
    {
    }
}
