using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Caliburn.Micro;
using Microsoft.Win32;
using Xunit;
using ZallaLor.Client.Settings;
using ClientConstants = ZallaLor.Client.Common.Constants;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.ViewModels;

namespace ZallaLor.Client.UserControls.Tests
{
    // The login dialog on a desktop-client installation (the install key's Capture Pack 0): the stored user comes
    // preloaded; the entered credentials go back to the caller and are saved only when the dialog closed through Login.
    public class LoginTests
    {
        [Fact]
        public void DesktopClientInstallReturnsAndSavesTheEnteredCredentials()
        {
            // Mono keeps HKLM in this folder: the install keys as the installer writes them (machine name, all-user, desktop client).
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", folder);
            WriteInstallKeys();

            try
            {
                LoginAsBob();
            }
            finally
            {
                // Mono keeps the machine store where the process first opened HKLM: when another test was first, nothing lands here.
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        // The web service asks the login screen when the server wants a user (GetLoginDetails, as the workspace joins
        // them, against the server stand-in): the dialog's answer signs in; a new connection sends it again unasked.
        [Fact]
        public async Task WebServiceSignsInWithWhatTheLoginScreenAnswers()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            using (var server = new ZallaLorServer.Server(port, folder, new Dictionary<string, string> { { "bob", "secret" } }) { Version = "9.6.0.0" })
            {
                server.Start();
                var webService = new Networking.WebService(new OutputSettings { SvServerAddress = "127.0.0.1", SvServerPort = port, SvTimeout = 10, SvUseSsl = false });
                WriteInstallKeys();
                var dialog = new Dialog { Answer = true };
                var login = new LoginViewModel(dialog, new UserSessionSettings(), new Recorded<IUserSessionSettings>(), new ConcurrentSessionSettings(), new Recorded<IConcurrentSessionSettings>());
                webService.GetLoginDetails += login.GetLoginDetails;

                await webService.CheckWebServiceIsRunning();
                Assert.Equal("bob", webService.Username);
                Assert.Equal(1, dialog.Shown);

                await webService.ResetSettingsChanged(false);
                Assert.NotNull(webService.ServerInformation);
                Assert.Equal(1, dialog.Shown);
            }

            Directory.Delete(folder, true);
        }

        private static void WriteInstallKeys()
        {
            using (var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(ClientConstants.ClientRegistryRootPath))
            {
                root.SetValue("Name", "TestMachine");
            }

            using (var client = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(ClientConstants.ClientRegistryKeyPath))
            {
                client.SetValue("IsAllUser", "True");
                client.SetValue("Capture Pack", 0, RegistryValueKind.DWord);
            }
        }

        private static void LoginAsBob()
        {
            var session = new UserSessionSettings { Username = "alice" };
            var persistence = new Recorded<IUserSessionSettings>();
            var dialog = new Dialog();
            var login = new LoginViewModel(dialog, session, persistence, new ConcurrentSessionSettings(), new Recorded<IConcurrentSessionSettings>());
            Assert.Equal("alice", login.UserName);

            dialog.Answer = false;
            Assert.False(login.ShowLogin(false, true, false));
            Assert.Empty(persistence.Persisted);

            dialog.Answer = true;
            Assert.True(login.ShowLogin(false, true, false));
            Assert.Equal("bob", login.UserName);
            Assert.Equal("secret", login.Password.AsPlainText());
            Assert.Same(session, Assert.Single(persistence.Persisted));
            Assert.Equal("bob", session.Username);
            Assert.Equal("secret", session.Password.AsPlainText());

            // The next start preloads bob's stored password; logging in without retyping it keeps it.
            login = new LoginViewModel(dialog, session, persistence, new ConcurrentSessionSettings(), new Recorded<IConcurrentSessionSettings>());
            dialog.TypesPassword = false;
            Assert.True(login.ShowLogin(false, true, false));
            Assert.Equal("secret", session.Password.AsPlainText());
        }

        // The user types "bob" and "secret" (or leaves the password as it is) and presses Login or Cancel; the window then asks the screen whether it may close.
        private class Dialog : IWindowManager
        {
            public bool Answer { get; set; }

            public bool TypesPassword { get; set; } = true;

            public int Shown { get; private set; }

            public bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
            {
                Shown++;
                var login = (LoginViewModel)rootModel;
                login.UserName = "bob";
                if (TypesPassword)
                    login.BoundPassword = "secret";
                login.DialogResult = Answer;
                login.CanClose(_ => { });
                return Answer;
            }

            public void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null) => throw new NotSupportedException();

            public void ShowPopup(object rootModel, object context = null, IDictionary<string, object> settings = null) => throw new NotSupportedException();
        }

        private class Recorded<T> : IPersistence<T>
        {
            public List<T> Persisted { get; } = new List<T>();

            public bool Exists => Persisted.Count > 0;

            public void Persist(T value) => Persisted.Add(value);

            public void Clear() => Persisted.Clear();

            public T GetInstance() => throw new NotSupportedException();
        }
    }
}
