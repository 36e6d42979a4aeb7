namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when new setting values are established.
    /// </summary>
    public class SettingsUpdatedEvent
    {
    }
}
