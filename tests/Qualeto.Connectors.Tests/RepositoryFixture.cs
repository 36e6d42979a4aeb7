/*
 * Builds a local HTTPS repository server for the connector tests and removes everything again in
 * Dispose. The constructor makes a temporary folder, uses openssl to create a localhost
 * certificate and key, packs them into a PFX that becomes the server's certificate, and registers
 * the PEM with cert-sync. It then starts the server with one login and two content classes.
 * Dispose undoes each step: it disposes the server, deletes the trust file, removes the root-store
 * entry and deletes the folder with all key material.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Newtonsoft.Json.Linq;
using RenmeNexServer;

namespace Qualeto.Connectors.Tests
{
    /// <summary>
    /// The repository stand-in on 127.0.0.1 with a self-signed certificate for "localhost", which this fixture
    /// adds to the user's Mono trust store (cert-sync) and takes out again; the connector's own certificate
    /// check stays as it is.
    /// </summary>
    public sealed class RepositoryFixture : IDisposable
    {
        /// <summary>
        /// A random folder name keeps separate fixtures and test runs from sharing files.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "renmenex-" + Guid.NewGuid().ToString("N"));
        private readonly X509Certificate2 _certificate;
        private readonly string _trustFile;

        public RepositoryFixture()
        {
            Directory.CreateDirectory(_folder);
            var pem = Path.Combine(_folder, "server.pem");
            // -nodes writes the key without a passphrase, so the pkcs12 step can read it without a
            // prompt.
            Run("openssl", "req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=localhost -addext subjectAltName=DNS:localhost " +
                           $"-keyout \"{_folder}/server.key\" -out \"{pem}\"");
            // The export password "x" must match the one used to load the PFX two lines below.
            Run("openssl", $"pkcs12 -export -in \"{pem}\" -inkey \"{_folder}/server.key\" -out \"{_folder}/server.pfx\" -passout pass:x " +
                           "-certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            _certificate = new X509Certificate2(Path.Combine(_folder, "server.pfx"), "x");
            Run("cert-sync", $"--quiet --user \"{pem}\"");
            // The trust file path is rebuilt from the certificate's subject hash plus ".0", so
            // that Dispose can delete exactly that file.
            _trustFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config/.mono/new-certs/Trust",
                Run("openssl", $"x509 -hash -noout -in \"{pem}\"").Trim() + ".0");

            // The dictionary gives the server a single login entry.
            Server = new Server(0, 0, _certificate, new Dictionary<string, string> { ["alice"] = "secret" });
            // dv:document is added before dv:invoice, which names it as its parent; the invoice
            // class declares the mandatory text property dv:number.
            Server.AddClass(JObject.Parse("{'name':'dv:document','title':'Document','parent':{'name':'cm:content'},'properties':{}}"));
            Server.AddClass(JObject.Parse("{'name':'dv:invoice','title':'Invoice','parent':{'name':'dv:document'},'properties':{" +
                "'dv:number':{'name':'dv:number','title':'Number','dataType':'d:text','mandatory':true,'constraints':[]}}}"));
        }

        public Server Server { get; }

        /// <summary>
        /// Each call writes into a new subfolder, so the same file name can be used many times
        /// while the name itself stays unchanged. Returns the full path.
        /// </summary>
        public string Scan(string name, byte[] content)
        {
            var path = Path.Combine(_folder, Guid.NewGuid().ToString("N"), name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, content);
            return path;
        }

        /// <summary>
        /// Reads all of stdout, then stderr, then waits for the process to exit. A non-zero exit
        /// code throws with the stderr text; otherwise stdout is returned, which the hash lookup
        /// uses.
        /// </summary>
        private static string Run(string program, string arguments)
        {
            var info = new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (var process = Process.Start(info))
            {
                var output = process.StandardOutput.ReadToEnd();
                var error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new InvalidOperationException(program + " failed: " + error);
                return output;
            }
        }

        public void Dispose()
        {
            // The server is disposed before the certificate it uses is untrusted and its files are
            // deleted.
            Server.Dispose();
            File.Delete(_trustFile);
            var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // Also removes the certificate from the current user's root store, besides deleting
            // the trust file.
            store.Remove(_certificate);
            store.Close();
            Directory.Delete(_folder, true);
        }
    }
}
