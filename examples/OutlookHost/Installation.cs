using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace OutlookHost
{
    /// <summary>
    /// The installer's part that the add-in reads: the install folder under HKCU\...\Qualeto Client (Mono keeps it in
    /// ~/.mono/registry). Where no desktop client is installed (Linux), WriteClientRecorder puts in its place a script
    /// named DesktopClient.exe that prints and records in started.txt what it was started with.
    /// </summary>
    public static class Installation
    {
        public static void Register(string installFolder)
        {
            using (var user = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            using (var key = user.CreateSubKey(ZallaLor.Client.Common.Constants.ClientRegistryKeyPath))
            {
                key.SetValue(ZallaLor.Client.Common.Constants.InstallationFolderToken, installFolder);
            }
        }

        public static void WriteClientRecorder(string installFolder)
        {
            Directory.CreateDirectory(installFolder);
            var client = Path.Combine(installFolder, "DesktopClient.exe");
            File.WriteAllText(client, "#!/bin/sh\necho \"DesktopClient.exe started: $*\"\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/started.txt\"\n");
            Process.Start("chmod", "+x \"" + client + "\"").WaitForExit();
        }
    }
}
