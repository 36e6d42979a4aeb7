// Stand-in for the RenmeNex repository server (not available): starts it on 127.0.0.1.
// RenmeNexServer --pfx <certificate.pfx> [--password <pfx password>] [--content-port 8443] [--identity-port 9443]
//                [--user name:password ...] [--classes <file with a JSON array of document type classes>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;

namespace RenmeNexServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var options = new Dictionary<string, string> { ["--password"] = "", ["--content-port"] = "8443", ["--identity-port"] = "9443" };
            var users = new Dictionary<string, string>();
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--user")
                    users[args[i + 1].Split(':')[0]] = args[i + 1].Substring(args[i + 1].IndexOf(':') + 1);
                else
                    options[args[i]] = args[i + 1];
            }
            if (!options.ContainsKey("--pfx"))
            {
                Console.Error.WriteLine("Usage: RenmeNexServer --pfx <certificate.pfx> [--password <pw>] [--content-port N] [--identity-port N] [--user name:password ...] [--classes <file.json>]");
                return 1;
            }
            var certificate = new X509Certificate2(options["--pfx"], options["--password"]);
            using (var server = new Server(int.Parse(options["--content-port"]), int.Parse(options["--identity-port"]), certificate, users))
            {
                if (options.TryGetValue("--classes", out var classes))
                {
                    foreach (JObject definition in JArray.Parse(File.ReadAllText(classes)))
                        server.AddClass(definition);
                }
                Console.WriteLine("RenmeNex server on https://127.0.0.1:" + server.ContentPort + " (identity port " + server.IdentityPort + "); Enter stops it.");
                Console.ReadLine();
            }
            return 0;
        }
    }
}
