/*
 * Runs WebService against a ServerFixture on loopback and checks sign-in, the version check,
 * picklists, browsing and uploads. The GetLoginDetails handlers record the failed flag of each
 * prompt. From that record the tests count how often credentials were asked for and whether a
 * retry was marked as failed. A handler that returns false gives up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ServiceStack;
using ServiceStack.Text;
using Xunit;
using ZallaLor.Client.Networking.Properties;
using ZallaLor.Client.Settings;
using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.Networking.Tests
{
    public class WebServiceTests
    {
        [Fact]
        public async Task Connect_AsksForLoginAfter401_ThenReadsServerInformation()
        {
            using (var fixture = new ServerFixture())
            {
                // The server reports these formats, and ServerInformation must carry them over
                // unchanged and in the same order.
                fixture.Server.SupportedDocumentFormats = new[] { ".pdf", ".docx" };
                var asked = new List<bool>();
                string loggedIn = null;
                fixture.WebService.UserLoggedIn += (s, user) => loggedIn = user;
                fixture.WebService.GetLoginDetails += (object sender, out string u, out string p, bool failed) =>
                {
                    asked.Add(failed);
                    u = "alice";
                    p = "secret";
                    return true;
                };

                await fixture.WebService.CheckWebServiceIsRunning();

                // One prompt with failed false: the first 401 asks once, and the right password
                // ends the exchange.
                Assert.Equal(new[] { false }, asked);
                Assert.Equal("alice", loggedIn);
                Assert.Equal("alice", fixture.WebService.Username);
                Assert.Equal("9.6.0.0", fixture.WebService.ServerInformation.ServerVersion);
                Assert.Equal(new[] { ".pdf", ".docx" }, fixture.WebService.ServerInformation.SupportedDocumentFormats);
            }
        }

        [Fact]
        public async Task WrongPassword_AsksAgainAsFailed_ThenFailsWith401WhenUserGivesUp()
        {
            using (var fixture = new ServerFixture())
            {
                var asked = new List<bool>();
                string loggedOut = null;
                fixture.WebService.UserLoggedOut += (s, user) => loggedOut = user;
                // Returning !failed supplies the wrong password once, then gives up when asked
                // again as failed, so the call ends in a 401.
                fixture.WebService.GetLoginDetails += (object sender, out string u, out string p, bool failed) =>
                {
                    asked.Add(failed);
                    u = "alice";
                    p = "wrong";
                    return !failed;
                };

                var e = await Assert.ThrowsAsync<WebServiceException>(() => fixture.WebService.CheckWebServiceIsRunning());

                Assert.Equal(401, e.StatusCode);
                Assert.Equal(new[] { false, true }, asked);
                Assert.Equal("alice", loggedOut);
                // A failed sign-in leaves no server information behind.
                Assert.Null(fixture.WebService.ServerInformation);
            }
        }

        [Fact]
        public async Task ServerDown_GivesTheConnectError()
        {
            // FreePort stops its listener before returning, so nothing listens on this port.
            var settings = new OutputSettings { SvServerAddress = "127.0.0.1", SvServerPort = ServerFixture.FreePort(), SvTimeout = 5, SvUseSsl = false };
            var webService = new WebService(settings);
            string reported = null;
            webService.WebServiceError += (s, message) => reported = message;

            // xUnit's ThrowsAsync<Exception> matches only that exact type, so a derived exception
            // type would fail the test.
            var e = await Assert.ThrowsAsync<Exception>(() => webService.CheckWebServiceIsRunning());

            Assert.Equal(Resources.ConnectErrorMessage, e.Message);
            Assert.Equal(Resources.ConnectErrorMessage, reported);
        }

        [Fact]
        public async Task ServerOlderThan3_IsRefused()
        {
            using (var fixture = new ServerFixture("2.5.0.0"))
            {
                // SignIn blocks on the task with GetResult. Task.Run moves it off the test's
                // thread and passes its exception to ThrowsAsync.
                var e = await Assert.ThrowsAsync<Exception>(() => Task.Run(() => fixture.SignIn()));

                // The message names the server's version and the lowest accepted one, 3.0.0.0.
                Assert.Equal(string.Format(Resources.WebServiceTooOld, "2.5.0.0", "3.0.0.0"), e.Message);
            }
        }

        [Fact]
        public async Task PicklistItemsAndBrowse_ComeFromTheServerFiles()
        {
            using (var fixture = new ServerFixture())
            {
                File.WriteAllText(Path.Combine(fixture.DataFolder, "picklists", "pl1.json"),
                    new[] { new JsonPicklistItem { Key = "nl", Value = "Netherlands" }, new JsonPicklistItem { Key = "be", Value = "Belgium" } }.ToJson());
                Directory.CreateDirectory(Path.Combine(fixture.DataFolder, "browse", "Clients", "Acme"));
                Directory.CreateDirectory(Path.Combine(fixture.DataFolder, "browse", "Clients", "Zeta"));
                // A folder name with a comma and a space, plus a subfolder, checks that names and
                // nested paths pass through intact.
                Directory.CreateDirectory(Path.Combine(fixture.DataFolder, "browse", "Clients", "Smith, John", "2026"));
                fixture.SignIn();
                var answers = new Dictionary<string, string> { { "Country", "nl" } };

                var picklist = await fixture.WebService.GetPicklistItemsAsync("t1", "pl1", answers);
                var browse = await fixture.WebService.BrowseAsync("Clients", answers);
                var browsePicklist = await fixture.WebService.BrowsePicklistAsync("t1", "pl1", "Clients", answers);

                Assert.Equal("pl1", picklist.Guid);
                Assert.Equal(new[] { "nl:Netherlands", "be:Belgium" }, picklist.Items.Select(i => i.Key + ":" + i.Value));
                // The folders were created as Acme, Zeta, then Smith, John, but they come back
                // sorted by name.
                Assert.Equal(new[] { "Acme", "Smith, John", "Zeta" }, browse.Folders);
                Assert.Equal(browse.Folders, browsePicklist.Folders);
                // A nested folder is addressed with a forward slash after its parent's name.
                Assert.Equal(new[] { "2026" }, (await fixture.WebService.BrowseAsync("Clients/Smith, John", answers)).Folders);
            }
        }

        [Fact]
        public async Task Upload_StoresTheSameBytesAndMetadata_WithProgress_AlsoAfterSigningInAgain()
        {
            using (var fixture = new ServerFixture())
            {
                fixture.SignIn();
                // 200 KiB filled from a fixed seed, so the content is the same on every run.
                var bytes = new byte[200 * 1024];
                new Random(7).NextBytes(bytes);
                string file = Path.Combine(fixture.DataFolder, "scan.pdf");
                File.WriteAllBytes(file, bytes);
                var metadata = new JsonMetadataUploadRequest { TemplateGuid = "t1" };
                metadata.TemplateQuestions["Invoice"] = "INV-42";
                var sent = new List<long>();

                // The progress callback may run on other threads, so the lock covers both the
                // check and the list.
                var response = await fixture.WebService.UploadAsync(file, metadata, (s, total, done) =>
                {
                    lock (sent)
                    {
                        Assert.Equal(bytes.Length, total);
                        sent.Add(done);
                    }
                });

                Assert.False(response.InError, response.ErrorMessage);
                Assert.Equal("t1", response.TemplateGuid);
                // UploadAsync fills UploadFileName on the request passed in, and the server stores
                // the file under that name in its upload folder.
                string stored = Path.Combine(fixture.Server.UploadFolder, metadata.UploadFileName);
                Assert.Equal(bytes, File.ReadAllBytes(stored));
                // The metadata is stored beside the file as JSON, with the original file name
                // filled in.
                var storedMetadata = File.ReadAllText(stored + ".metadata.json").FromJson<JsonMetadataUploadRequest>();
                Assert.Equal("scan.pdf", storedMetadata.OriginalFileName);
                Assert.Equal("INV-42", storedMetadata.TemplateQuestions["Invoice"]);
                // Progress can still be reported after the response arrives. The pause lets the
                // final count, the full length, arrive before the check.
                await Task.Delay(200);
                lock (sent)
                    Assert.Contains((long)bytes.Length, sent);

                // A new session (the old one logged out) sends its files with its own cookie.
                fixture.WebService.LogOut();
                await fixture.WebService.CheckWebServiceIsRunning();
                var again = new JsonMetadataUploadRequest { TemplateGuid = "t1" };
                // The new session's upload must succeed and store identical bytes under its own
                // name.
                Assert.False((await fixture.WebService.UploadAsync(file, again, (s, total, done) => { })).InError);
                Assert.Equal(bytes, File.ReadAllBytes(Path.Combine(fixture.Server.UploadFolder, again.UploadFileName)));
            }
        }
    }
}
