using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Writes a settings page's values into its settings' XML (ISavable.Save), ready for the persistence to store.
    /// </summary>
    public static class PersistHelper
    {
        public static void SaveAboutUserSettings(ISavable settings) => settings.Save();
    }
}
