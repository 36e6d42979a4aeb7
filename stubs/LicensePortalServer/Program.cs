// Stand-in for the licence portal's host program: serves PortalServer on 127.0.0.1 at the port given as the
// first argument until Enter is pressed or the process is stopped.
using System;
using System.Threading;

namespace LicensePortalServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: LicensePortalServer <port>");
                return 2;
            }

            using (var server = new PortalServer(port))
            {
                server.Start();
                Console.WriteLine($"Licence portal (refuses every key) on http://127.0.0.1:{port}/");
                if (Console.IsInputRedirected)
                    Thread.Sleep(Timeout.Infinite);
                Console.ReadLine();
            }

            return 0;
        }
    }
}
