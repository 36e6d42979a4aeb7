/*
 * Names the chosen TWAIN profile and carries a flag saying whether to load the profiles. Both
 * values are fixed when the message is created.
 */
namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when twain profile has been changed.
    /// </summary>
    public class TwainProfileChanged
    {
        private readonly string profileName;
        private readonly bool loadProfiles;

        public string ProfileName => profileName;
        public bool LoadProfiles => loadProfiles;

        public TwainProfileChanged(string profileName, bool loadProfiles)
        {
            this.profileName = profileName;
            this.loadProfiles = loadProfiles;
        }
    }
}
