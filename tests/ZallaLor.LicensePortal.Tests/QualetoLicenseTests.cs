/*
 * Checks how licences are loaded and judged. Each test points the static licence file name at its
 * own temporary path and deletes that file afterwards. The tests cover no file, a file of random
 * bytes and a file written by CreateLicenseFile, and none of them may reach the Licensed state. A
 * concurrent-licence login against a local LicenseServer is expected to fail.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using ConcurrentLicenseServer;
using Qualeto.CSCommon;
using Qualeto.CSCommon.Licensing;
using Ubunye.Licensing.Types;
using Xunit;
using LicenseStatus = Ubunye.Licensing.Types.LicenseStatus;

namespace ZallaLor.LicensePortal.Tests
{
    public class QualetoLicenseTests : IDisposable
    {
        /// <summary>
        /// A new path per test instance, because xUnit creates one instance for each test.
        /// </summary>
        private readonly string _path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".acp");

        public QualetoLicenseTests()
        {
            // Loaders below read the static file name, so it is set before any test runs.
            QualetoConstants.QualetoLicenseFileName = _path;
        }

        public void Dispose()
        {
            QualetoLicense.DeleteLicenseFile(_path);
        }

        [Fact]
        public async Task NoLicenceFileIsNotFoundAndNotLicensed()
        {
            // With no file at the path, loading reports NotFound and holds no licence.
            var license = LicenseLoader.LoadLicense(false);

            Assert.Equal(LicenseStatus.NotFound, license.Status);
            Assert.Null(license.License);
            Assert.NotEqual(Qualeto.CSCommon.Licensing.LicenseStatus.Licensed, LicenseState.Current);
            // Without a licence the feature map must not enable Pro.
            Assert.False((await new FeatureToLicenseMapChecker(license).GetLicenseHolder()).ProEnabled);
        }

        [Fact]
        public void RandomBytesFileIsInvalid()
        {
            // The fixed seed keeps the 256 random bytes the same on every run.
            var bytes = new byte[256];
            new Random(7).NextBytes(bytes);
            File.WriteAllBytes(_path, bytes);

            // Built with false, an unreadable file yields Invalid; built with true, it throws.
            var license = new QualetoLicense(false);

            Assert.Equal(LicenseStatus.Invalid, license.Status);
            Assert.Null(license.GetAvailableLicense(_path));
            Assert.ThrowsAny<Exception>(() => new QualetoLicense(true));
        }

        [Fact]
        public void WrittenLicenceFileIsStillNotAccepted()
        {
            // The file carries a key and a Pro add-on, yet loading must still report Invalid with
            // no holder.
            QualetoLicense.CreateLicenseFile(_path, new License { LicenseKey = "KEY-1", Addons = new() { new Addon { Type = "Pro" } } });

            var license = LicenseLoader.LoadLicense(false);

            Assert.Equal("KEY-1", license.License.LicenseKey);
            Assert.Equal(LicenseStatus.Invalid, license.Status);
            Assert.Null(license.LicenseHolder);
            Assert.NotEqual(Qualeto.CSCommon.Licensing.LicenseStatus.Licensed, LicenseState.Current);
        }

        [Fact]
        public void ConcurrentLoginIsRefused()
        {
            int port = PortalApiTests.FreePort();
            using (var server = new LicenseServer(port))
            {
                server.Start();
                var license = new QualetoLicense(false) { Username = "alice", Password = "secret", WebServerUrl = $"http://127.0.0.1:{port}" };
                // Setting Licensed first shows that the failed login itself resets the state to
                // NotLicensed.
                LicenseState.Current = Qualeto.CSCommon.Licensing.LicenseStatus.Licensed;

                Assert.False(license.Login());
                Assert.Equal(Qualeto.CSCommon.Licensing.LicenseStatus.NotLicensed, LicenseState.Current);
            }
        }
    }
}
