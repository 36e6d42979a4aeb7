namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when navigate to settings.
    /// </summary>
    public class NavigateToSettingsEvent
    {
    }
}
