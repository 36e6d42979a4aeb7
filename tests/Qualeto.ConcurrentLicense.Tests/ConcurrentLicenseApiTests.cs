/*
 * Tests the license client's static login and logout calls from end to end. One test starts a
 * local license server on a free loopback port, points the static Url at it and expects a refusal
 * that names the user and has no session or expiry. The other test sets a Url that cannot be
 * parsed and expects null from both calls instead of an exception.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using ConcurrentLicenseServer;
using Xunit;

namespace Qualeto.ConcurrentLicense.Tests
{
    public class ConcurrentLicenseApiTests
    {
        /// <summary>
        /// Binding to port 0 lets the OS pick an unused port. The probe is stopped at once so that
        /// the license server can bind that port next.
        /// </summary>
        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public async Task LoginIsRefusedBySeatlessServer()
        {
            int port = FreePort();
            using (var server = new LicenseServer(port))
            {
                server.Start();
                // Url is static state shared by both tests, so each test sets its own value before
                // calling.
                ConcurrentLicenseApi.Url = $"http://127.0.0.1:{port}";

                var response = await ConcurrentLicenseApi.LoginAsync("alice", "secret");

                Assert.NotNull(response);
                Assert.False(response.Success);
                // The refusal text must contain the user name that was passed to LoginAsync.
                Assert.Contains("alice", response.Message);
                Assert.Null(response.SessionId);
                Assert.Null(response.ExpiryDate);
            }
        }

        [Fact]
        public async Task BadUrlGivesNoResponse()
        {
            ConcurrentLicenseApi.Url = "not a url";

            Assert.Null(await ConcurrentLicenseApi.LoginAsync("alice", "secret"));
            Assert.Null(await ConcurrentLicenseApi.LogoutAsync("alice"));
        }
    }
}
