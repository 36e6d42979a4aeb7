/*
 * Runs PortalApi against a local PortalServer on a free loopback port and checks how each call
 * reports a refusal. WithPortal starts the server, points the static LicenseApiAddress at it and
 * runs the calls before disposing it. Because that address and the licence file name are static,
 * the assembly turns off parallel test runs. A wrong base path checks how calls report routes that
 * don't exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LicensePortalServer;
using Qualeto.CSCommon;
using Ubunye.Licensing.Client;
using Ubunye.Licensing.Types;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZallaLor.LicensePortal.Tests
{
    public class PortalApiTests
    {
        /// <summary>
        /// Binding port 0 lets the system choose a free port; the listener is stopped so the portal
        /// can bind that port next.
        /// </summary>
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Every PortalApi call made inside the callback goes to this server, since the static
        /// address is set before the callback runs.
        /// </summary>
        private static async Task WithPortal(string basePath, Func<Task> calls)
        {
            int port = FreePort();
            using (var portal = new PortalServer(port))
            {
                portal.Start();
                // The base path sits between the host and the API routes; "wrong/" makes every
                // route miss.
                LicenseUiApiConstants.LicenseApiAddress = $"http://127.0.0.1:{port}/{basePath}";
                await calls();
            }
        }

        [Fact]
        public Task VerifyIsRefused()
        {
            return WithPortal("", async () =>
            {
                // An unknown key is refused with a message naming the key.
                var ex = await Assert.ThrowsAsync<Exception>(() => PortalApi.VerifyAsync("KEY-1"));
                Assert.Equal("Licence key 'KEY-1' is not known.", ex.Message);
            });
        }

        [Fact]
        public Task ActivateIsRefusedAndNoLicenceFileIsWritten()
        {
            // A unique temporary licence file name lets the test check that nothing was written
            // there.
            QualetoConstants.QualetoLicenseFileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".acp");
            var request = new LicenseActivationRequest
            {
                MachineId = LicenseManager.GetComputerIdHash(),
                ApplicationId = new Guid(QualetoConstants.QualetoApplicationGuid),
                CustomerInformation = new PersonalInformation { CompanyName = "Acme" }
            };

            return WithPortal("", async () =>
            {
                var ex = await Assert.ThrowsAsync<Exception>(() => PortalApi.ActivateAsync("KEY-1", request));
                Assert.Contains("cannot be activated", ex.Message);
                // A refused activation must leave no root certificate and no licence file behind.
                Assert.Null(PortalApi.RootCertificate);
                Assert.False(File.Exists(QualetoConstants.QualetoLicenseFileName));
            });
        }

        [Fact]
        public Task DeactivateIsRefusedAndPhoneHomeAnswersFalse()
        {
            return WithPortal("", async () =>
            {
                var ex = await Assert.ThrowsAsync<Exception>(() => PortalApi.DeactivateAsync("KEY-1", "machine"));
                Assert.Contains("not activated on machine 'machine'", ex.Message);
                // A refused phone-home answers false rather than throwing, unlike the other calls.
                Assert.False(await PortalApi.PhoneHomeAsync("KEY-1", new Dictionary<string, object> { { "count", 5 } }));
            });
        }

        [Fact]
        public Task MissingPortalRoutesReportUnreachableExceptOnPhoneHome()
        {
            return WithPortal("wrong/", async () =>
            {
                var verify = await Assert.ThrowsAsync<Exception>(() => PortalApi.VerifyAsync("KEY-1"));
                // A missing route on verify is reported as the portal being unreachable.
                Assert.Equal("Portal server was not reachable", verify.Message);
                var phoneHome = await Assert.ThrowsAsync<Exception>(() => PortalApi.PhoneHomeAsync("KEY-1", new Dictionary<string, object>()));
                // A missing route on phone-home throws instead, naming the NotFound status.
                Assert.Equal("Phone Home Failed NotFound", phoneHome.Message);
            });
        }
    }
}
