namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Asks for the settings window to be closed once its pages allowed it. The pages have saved by then, so it
    /// tells of settings updated too (the workspace reloads its profiles and restarts its hot-folder watchers).
    /// </summary>
    public class RequestCloseSettings : SettingsUpdatedEvent
    {
    }
}
