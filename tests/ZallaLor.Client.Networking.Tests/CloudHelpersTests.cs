/*
 * Registers a client through CloudHelpers against the fixture's server, then checks what the
 * service stored and the error raised when no token is given.
 */
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZallaLor.Client.Networking.Exceptions;

namespace ZallaLor.Client.Networking.Tests
{
    public class CloudHelpersTests
    {
        [Fact]
        public async Task RegisterClient_ReturnsTheRegistrationCodeTheServiceStored_AndFailsWithoutToken()
        {
            using (var fixture = new ServerFixture())
            {
                // CloudUrl is static. The assembly-wide setting that disables parallel tests keeps
                // other classes from changing it mid-test.
                SettingsProvider.SettingsProvider.CloudUrl = $"http://127.0.0.1:{fixture.Port}/";

                string code = await CloudHelpers.RegisterClientAsync("Scanner 1", "Front desk", "token", CancellationToken.None);
                var e = await Assert.ThrowsAsync<CloudServiceException>(() => CloudHelpers.RegisterClientAsync("Scanner 2", "", "", CancellationToken.None));

                // Single: the failed call stored no file, so only the first registration is there.
                string stored = File.ReadAllText(Directory.GetFiles(Path.Combine(fixture.DataFolder, "clients")).Single());
                Assert.Contains("\"Scanner 1\"", stored);
                Assert.Contains(code, stored);
                Assert.StartsWith("Error registering client - ", e.Message);
            }
        }
    }
}
