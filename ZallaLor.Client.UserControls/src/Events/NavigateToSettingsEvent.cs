namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when navigate to settings.
    /// </summary>
    public class NavigateToSettingsEvent
    {
        // The settings page to open first.
        public NavigateToSettingsEvent(SettingsType settingsType)
        {
            SettingsType = settingsType;
        }

        public SettingsType SettingsType { get; }
    }

    // The settings pages the workspace opens: the inputs, or the general page while nothing is set up.
    public enum SettingsType
    {
        General,
        Inputs
    }
}
