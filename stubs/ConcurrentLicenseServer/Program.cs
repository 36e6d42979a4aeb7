// Stand-in for the concurrent-licence server's host program: starts LicenseServer on 127.0.0.1 at the port
// given as the first argument and runs until Enter is pressed or the process is stopped.
using System;
using System.Threading;

namespace ConcurrentLicenseServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 1 || !int.TryParse(args[0], out port))
            {
                Console.Error.WriteLine("usage: ConcurrentLicenseServer <port>");
                return 2;
            }

            using (var server = new LicenseServer(port))
            {
                server.Start();
                Console.WriteLine("Concurrent licence server (refuses every seat) on http://127.0.0.1:{0}/", port);
                if (Console.IsInputRedirected)
                    Thread.Sleep(Timeout.Infinite);
                Console.ReadLine();
            }

            return 0;
        }
    }
}
