using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using ZallaLor.Client.Networking;
using ZallaLor.Client.Settings;

// One test class at a time: Mono's runtime has crashed here (in class loading) with the classes' servers and clients
// running side by side under a loaded machine.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZallaLor.Client.Networking.Tests
{
    /// <summary>
    /// Starts the server stand-in on 127.0.0.1 with a data folder of its own, and a WebService pointed at it.
    /// </summary>
    public sealed class ServerFixture : IDisposable
    {
        public ServerFixture(string version = "9.6.0.0")
        {
            DataFolder = Path.Combine(Path.GetTempPath(), "zallalor-net-" + Guid.NewGuid().ToString("N"));
            Port = FreePort();
            Server = new ZallaLorServer.Server(Port, DataFolder, new Dictionary<string, string> { { "alice", "secret" } }) { Version = version };
            Server.Start();
            Settings = new OutputSettings { SvServerAddress = "127.0.0.1", SvServerPort = Port, SvTimeout = 10, SvUseSsl = false };
            WebService = new WebService(Settings);
        }

        public string DataFolder { get; }
        public int Port { get; }
        public ZallaLorServer.Server Server { get; }
        public OutputSettings Settings { get; }
        public WebService WebService { get; }

        /// <summary>
        /// Signs in as alice through the GetLoginDetails event.
        /// </summary>
        public void SignIn()
        {
            WebService.GetLoginDetails += (object sender, out string u, out string p, bool failed) =>
            {
                u = "alice";
                p = "secret";
                return !failed;
            };
            WebService.CheckWebServiceIsRunning().GetAwaiter().GetResult();
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(DataFolder, true);
        }
    }
}
