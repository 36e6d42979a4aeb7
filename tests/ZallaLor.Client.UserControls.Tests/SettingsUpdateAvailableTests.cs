/*
 * Checks the two update-available screens. Each one takes an update description through
 * UpdateInformation and exposes its version and notes. It allows a download only when the
 * description carries a download address, and it never offers an install before anything has been
 * downloaded.
 */
using Newtonsoft.Json;
using Ubunye.Licensing.Types;
using ZallaLor.Client.UserControls.Common;
using ZallaLor.Client.UserControls.ViewModels;
using ZallaLor.WebService.Json.Dto;
using Xunit;

namespace ZallaLor.Client.UserControls.Tests
{
    public class SettingsUpdateAvailableTests
    {
        [Fact]
        public void UpdateResponseShowsItsVersionAndAllowsTheDownload()
        {
            // The address has an escaped space and a query string; GetFileName is expected to
            // unescape the space and drop the query, giving "Setup Server.exe".
            var response = JsonConvert.DeserializeObject<JsonCapturePackUpdateResponse>(
                "{\"Url\":\"http://127.0.0.1/updates/Setup%20Server.exe?build=7\",\"DesktopVersion\":\"9.1.0\",\"ReleaseNotes\":\"notes\"}");
            var screen = new SettingsUpdateAvailableViewModel { UpdateInformation = response };

            Assert.Equal("9.1.0", screen.NewVersionNumber);
            Assert.Equal("notes", screen.ReleaseNotes);
            Assert.True(screen.CanDownload);
            Assert.False(screen.CanInstall);
            Assert.Equal("Setup Server.exe", HttpPortalCaller.GetFileName(response.Url));
        }

        [Fact]
        public void ResponseWithoutDownloadAddressAllowsNoDownload()
        {
            // Without a Url, the screen must not offer a download.
            var screen = new SettingsUpdateAvailableViewModel { UpdateInformation = new JsonCapturePackUpdateResponse { DesktopVersion = "9.1.0" } };

            Assert.False(screen.CanDownload);
        }

        [Fact]
        public void PortalUpdateShowsItsSoftwareVersionAndNeedsALocationToDownload()
        {
            var update = new SoftwareUpdateInformation { SoftwareVersion = "9.2.0", ReleaseNotes = "notes", DownloadLocation = "http://127.0.0.1/Setup.exe" };
            var screen = new SettingsCheckUpdateViewModel { UpdateInformation = update };

            Assert.Equal("9.2.0", screen.NewVersionNumber);
            Assert.True(screen.CanDownload);
            Assert.False(screen.CanInstall);

            // Assigning a new description must re-evaluate CanDownload; this one has no
            // DownloadLocation.
            screen.UpdateInformation = new SoftwareUpdateInformation { SoftwareVersion = "9.2.0" };
            Assert.False(screen.CanDownload);
        }
    }
}
