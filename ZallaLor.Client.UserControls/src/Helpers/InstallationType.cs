using ZallaLor.Client.Common;
using ZallaLor.Client.Settings.Interfaces;

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// The installation type the Info page shows and sets. One chosen on the page holds for the rest of the run;
    /// until then it is the one the info settings record: concurrent while they use the concurrent-licence server
    /// (UseAsJack), else the capture pack the installer recorded (ZallaLor.Client.Common's BuildSystem).
    /// </summary>
    public static class InstallationTypeExtensions
    {
        private static CapturePackType? _installationType;

        public static CapturePackType GetInstallationType(this IInfoSettings infoSettings)
        {
            if (_installationType.HasValue)
                return _installationType.Value;

            return infoSettings != null && infoSettings.UseAsJack ? CapturePackType.Concurrent : BuildSystem.CapturePackType;
        }

        public static void SetInstallationType(CapturePackType installationType)
        {
            _installationType = installationType;
        }
    }

    public static class ApplicationInstallationType
    {
        /// <summary>
        /// Whether updates run under the user's own identity: true for an installation of the user only, false for one
        /// of all users (under HKLM), null when the installer recorded neither.
        /// </summary>
        public static bool? GetUpdateIdentity()
        {
            bool? isAllUser = RegistryHelpers.IsAllUserInstall();

            return isAllUser.HasValue ? !isAllUser.Value : (bool?)null;
        }
    }
}
