/*
 * Writes a user output settings file, then runs the AllUserSave executable as a separate process
 * with that file and the other installer arguments. It then reads the all-users file the program
 * writes. That file sits at a fixed location, so its earlier contents are saved first and put back
 * afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace ZallaLor.Client.Settings.Tests
{
    /// <summary>
    /// The AllUserSave program, started as the installer starts it, writes the all-users output settings file.
    /// </summary>
    [Collection("settings files")]
    public class AllUserSaveTests
    {
        private readonly SettingsFilesFixture _files;

        public AllUserSaveTests(SettingsFilesFixture files)
        {
            _files = files;
        }

        /// <summary>
        /// Under Mono the executable is started through the mono command, with its quoted path
        /// first. Standard output is read to the end before WaitForExit, so a full output pipe
        /// can't block the child while the test waits.
        /// </summary>
        private static int Run(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZallaLor.Client.AllUserSave.exe");
            var onMono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(onMono ? "mono" : exe, (onMono ? "\"" + exe + "\" " : "") + string.Join(" ", args))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };

            using (var process = Process.Start(start))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        private static string Base64(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        [Fact]
        public void CopiesTheUserOutputSettingsToTheAllUsersFile()
        {
            var userFile = Path.Combine(_files.Folder, "user-output.config");
            var user = new OutputSettings { SvServerAddress = "127.0.0.1", SvServerPort = 55002 };
            user.Save();
            // SaveContainer writes the settings' root element to the file given as the program's
            // first argument.
            ZallaLor.Common.SettingsFileHelper.SaveContainer(userFile, new System.Threading.Mutex(), user.Root);

            var paths = Path.Combine(_files.Folder, "scan-paths.xml");
            File.WriteAllText(paths, "<paths><path>/scans</path></paths>");

            var target = EnvironmentSettings.DefaultFixedSettingsLocation;
            var backup = File.Exists(target) ? File.ReadAllBytes(target) : null;
            try
            {
                // Text values are base64-encoded so their spaces can't split them in the
                // space-joined command line. The last argument is the base64 path of the
                // scan-paths file.
                var code = Run(userFile, Base64("Qualeto Capture"), Base64("ZallaLor"), "true", "false", "true", "scan.pdf",
                    Base64(paths));

                Assert.Equal(0, code);
                var saved = XElement.Load(target);
                Assert.Equal("127.0.0.1", saved.Element("svserveraddress").Value);
                Assert.Equal("55002", saved.Element("svserverport").Value);
                Assert.Equal("Qualeto Capture", saved.Element("applicationname").Value);
                Assert.Contains("/scans", saved.Element("scannedimagelastpath").Value);

                // -1, which a Unix process reports as 255.
                Assert.Equal(-1, (sbyte)Run(userFile, Base64("Qualeto Capture")));
            }
            finally
            {
                // Puts back the earlier all-users file, or removes the one the test created.
                if (backup != null)
                {
                    File.WriteAllBytes(target, backup);
                }
                else
                {
                    File.Delete(target);
                }
            }
        }
    }
}
