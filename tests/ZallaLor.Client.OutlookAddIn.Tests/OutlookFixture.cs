using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OutlookHost;
using ZallaLor.Client.Common;

namespace ZallaLor.Client.OutlookAddIn.Tests
{
    /// <summary>
    /// One Outlook host per test run (VSTO builds the add-in once per process): the client data folder under a
    /// temporary XDG_CONFIG_HOME (Mono's ApplicationData), the install folder registered with a recording DesktopClient.exe.
    /// </summary>
    public sealed class OutlookFixture : IDisposable
    {
        public OutlookFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "OutlookAddInTests-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            InstallFolder = Path.Combine(Root, "install");
            Installation.WriteClientRecorder(InstallFolder);
            Installation.Register(InstallFolder);
            Host = new OutlookHost.OutlookHost();
            Host.LoadAddIn();
            Button = Host.ButtonIds.Single();
        }

        public string Root { get; private set; }
        public string InstallFolder { get; private set; }
        public OutlookHost.OutlookHost Host { get; private set; }
        public string Button { get; private set; }

        public MailItem Select(params MailItem[] mails)
        {
            var explorer = new Application().ActiveExplorer();
            explorer.ClearSelection();
            foreach (var mail in mails) explorer.AddToSelection(mail);
            Host.Alerts.Clear();
            return mails.FirstOrDefault();
        }

        /// <summary>Clicks the ribbon button and returns the arguments the desktop client was started with.</summary>
        public string[] ClickAndWaitForClient()
        {
            var started = Path.Combine(InstallFolder, "started.txt");
            File.Delete(started);
            Host.Click(Button);
            for (var i = 0; i < 100 && !File.Exists(started); i++) Thread.Sleep(100);
            Thread.Sleep(100);
            return File.ReadAllLines(started);
        }

        public void Dispose()
        {
            using (var user = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            using (var key = user.OpenSubKey(Constants.ClientRegistryKeyPath, true))
            {
                if (key != null) key.DeleteValue(Constants.InstallationFolderToken, false);
            }
            Directory.Delete(Root, true);
        }
    }
}
