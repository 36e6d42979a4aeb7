/*
 * Checks that the installation type saved in info settings reads back, and that
 * SetInstallationType overrides it even for an already loaded object.
 */
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings;
using Xunit;

namespace ZallaLor.Client.UserControls.Tests
{
    public class InstallationTypeTests
    {
        [Fact]
        public void ConcurrentInstallationSavedInInfoSettingsReadsBackUntilThePageSetsAnother()
        {
            var saved = new InfoSettings { UseAsJack = true };
            saved.Save();
            // Save runs first, so the new object is built from the saved root element.
            var loaded = new InfoSettings(saved.RootElement);

            Assert.Equal(CapturePackType.Concurrent, loaded.GetInstallationType());

            // The setter is static and never touches loaded, yet the next read changes, so
            // GetInstallationType does not depend only on the instance.
            InstallationTypeExtensions.SetInstallationType(CapturePackType.ThirdParty);

            Assert.Equal(CapturePackType.ThirdParty, loaded.GetInstallationType());
        }
    }
}
