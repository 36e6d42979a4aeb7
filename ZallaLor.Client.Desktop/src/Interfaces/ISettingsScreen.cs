using Caliburn.Micro;

namespace ZallaLor.Client.Desktop.Interfaces
{
    /// <summary>
    /// The settings window with its tabs; the shell activates it on NavigateEvent.Screen.Settings.
    /// </summary>
    public interface ISettingsScreen : IScreen
    {
    }
}
