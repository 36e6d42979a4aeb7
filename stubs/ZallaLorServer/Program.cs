// Stand-in for the product's own server (not available): starts ZallaLorServer on 127.0.0.1.
// Usage: mono ZallaLorServer.exe <port> <data folder> [user:password ...] [--version x.y.z.w] [--edition name] [--formats .pdf,.tif]
using System;
using System.Collections.Generic;

namespace ZallaLorServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2 || !int.TryParse(args[0], out int port))
            {
                Console.Error.WriteLine("usage: ZallaLorServer <port> <data folder> [user:password ...] [--version x.y.z.w] [--edition name] [--formats .pdf,.tif]");
                return 2;
            }

            var users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string version = null, edition = null, formats = null;
            for (int i = 2; i < args.Length; i++)
            {
                if (args[i] == "--version" && i + 1 < args.Length) version = args[++i];
                else if (args[i] == "--edition" && i + 1 < args.Length) edition = args[++i];
                else if (args[i] == "--formats" && i + 1 < args.Length) formats = args[++i];
                else
                {
                    int colon = args[i].IndexOf(':');
                    users[colon < 0 ? args[i] : args[i].Substring(0, colon)] = colon < 0 ? string.Empty : args[i].Substring(colon + 1);
                }
            }

            using (var server = new Server(port, args[1], users))
            {
                if (version != null) server.Version = version;
                if (edition != null) server.Edition = edition;
                if (formats != null) server.SupportedDocumentFormats = formats.Split(',');
                server.Start();
                Console.WriteLine($"ZallaLorServer listening on http://127.0.0.1:{port}/ (data: {args[1]}); press Enter to stop");
                // Without an input (started in the background) it runs until it is ended.
                if (Console.ReadLine() == null)
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }

            return 0;
        }
    }
}
