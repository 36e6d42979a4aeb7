/*
 * Tests that each settings persistence class hands back what was stored. Every test takes an
 * object from GetInstance, changes it, and passes it to Reload. Reload calls Save, then Persist,
 * then GetInstance again. The asserts then run on that freshly read object. The "settings files"
 * collection shares SettingsFilesFixture, so all files are written in one temporary working
 * folder. Any file one test leaves behind is seen by the other tests in the collection.
 */
using System.Linq;
using System.Security;
using System.Xml;
using Xunit;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Settings.Persistence;
using ZallaLor.Common;
using File = System.IO.File;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.Settings.Tests
{
    /// <summary>
    /// Each kind of settings as the client keeps it: GetInstance, change, Save, Persist, then a fresh GetInstance.
    /// </summary>
    [Collection("settings files")]
    public class PersistenceTests
    {
        /// <summary>
        /// The returned object comes from a new GetInstance call, not from the argument, so the
        /// asserts check what was read back. The tests rely on Save being called on the settings
        /// before Persist writes them.
        /// </summary>
        private static T Reload<T>(IPersistence<T> persistence, T settings) where T : ISavable
        {
            settings.Save();
            persistence.Persist(settings);
            return persistence.GetInstance();
        }

        [Fact]
        public void OutputSettingsSurviveAReload()
        {
            var persistence = new PersistOutputSettings();
            var settings = persistence.GetInstance();
            settings.SvServerAddress = "127.0.0.1";
            settings.SvServerPort = 55001;
            settings.SvTimeout = 33;
            settings.SvUseSsl = false;
            settings.HideOpenButton = true;
            settings.AutoSelectedLastTemplate = false;
            settings.ShowLoggedInAs = true;

            var loaded = Reload(persistence, settings);

            // Every field set above is checked, including the false values; a flag that is never
            // written back would fail only when its expected value differs from its default.
            Assert.Equal("127.0.0.1", loaded.SvServerAddress);
            Assert.Equal(55001, loaded.SvServerPort);
            Assert.Equal(33, loaded.SvTimeout);
            Assert.False(loaded.SvUseSsl);
            Assert.True(loaded.HideOpenButton);
            Assert.False(loaded.AutoSelectedLastTemplate);
            Assert.True(loaded.ShowLoggedInAs);
        }

        [Fact]
        public void CapturePackUploadSettingsSurviveAReload()
        {
            var persistence = new PersistCapturePackSettings();
            var settings = persistence.GetInstance();
            settings.AutoSelectedLastTemplate = true;
            settings.AutoDeleteUploadedDocuments = true;
            settings.HideUploadScreen = true;
            settings.CompositionUploadSettingValue = Enums.CompositionUpload.DontSave;
            settings.SaveFormatSettingValue = Enums.SaveFormat.Pdf;

            var loaded = Reload(persistence, settings);

            // The three flags share one assert, so a failure does not say which of them was lost.
            Assert.True(loaded.AutoSelectedLastTemplate && loaded.AutoDeleteUploadedDocuments && loaded.HideUploadScreen);
            Assert.Equal(Enums.CompositionUpload.DontSave, loaded.CompositionUploadSettingValue);
            Assert.Equal(Enums.SaveFormat.Pdf, loaded.SaveFormatSettingValue);
        }

        [Fact]
        public void InfoAndConcurrentSessionSettingsSurviveAReload()
        {
            var info = new PersistInfoSettings();
            var infoSettings = info.GetInstance();
            infoSettings.ServerAddress = "server.local";
            Assert.Equal("server.local", Reload(info, infoSettings).ServerAddress);

            var session = new PersistConcurrentSessionSettings();
            var sessionSettings = session.GetInstance();
            sessionSettings.Username = "seat-user";
            // Here the password is a plain string and is compared directly; the user session
            // settings below hold theirs in a SecureString.
            sessionSettings.Password = "seat-secret";
            var loaded = Reload(session, sessionSettings);
            Assert.Equal("seat-user", loaded.Username);
            Assert.Equal("seat-secret", loaded.Password);
        }

        [Fact]
        public void UserSessionPasswordIsStoredEncrypted()
        {
            var persistence = new PersistUserSessionSettings();
            var settings = persistence.GetInstance();
            settings.Username = "operator";
            settings.DisplayName = "The Operator";
            // SecureString takes no string, so the password is appended one character at a time.
            settings.Password = new SecureString();
            foreach (var c in "pa55-word")
            {
                settings.Password.AppendChar(c);
            }

            var loaded = Reload(persistence, settings);

            Assert.Equal("operator", loaded.Username);
            Assert.Equal("The Operator", loaded.DisplayName);
            // Crypto.CreateString turns the read-back SecureString into plain text so it can be
            // compared.
            Assert.Equal("pa55-word", Crypto.CreateString(loaded.Password));
            // Reads the raw file and requires that the plain password appears nowhere in it. The
            // test checks only that absence, not how the value is encoded.
            Assert.DoesNotContain("pa55-word", File.ReadAllText(SettingsFileHelper.GetUserSessionSettingsFileName()));
        }

        [Fact]
        public void HotFoldersAddedReorderedAndRemovedSurviveAReload()
        {
            var persistence = new PersistInputSettings();
            var settings = persistence.GetInstance();
            // A new input settings object starts with exactly one hot folder. So after the two
            // adds below, three are expected, and "second" sits at index 1.
            Assert.Single(settings.HotFolders);
            settings.HotFolders.Add(new HotFolderBase { HotFolderName = "second", AutoLoadFolder = "/scans/2", IsEnabled = true, AutoLoadFilter = "*.pdf" });
            settings.HotFolders.Add(new HotFolderBase { HotFolderName = "third", AutoLoadFolder = "/scans/3", IsRetain = true, Weekly = true, Delete = true, DestinationPath = "/done" });
            settings.TwainSource = "Scanner A";
            settings.UseADF = true;

            var loaded = Reload(persistence, settings);
            Assert.Equal(3, loaded.HotFolders.Count);
            Assert.Equal("Scanner A", loaded.TwainSource);
            Assert.True(loaded.UseADF);
            var second = loaded.HotFolders[1];
            // The names the Input page copies and the hot folder watchers read.
            Assert.Equal(new object[] { "second", "/scans/2", true, "*.pdf" }, new object[] { second.HotFolderName, second.AutoLoadFolder, second.IsEnabled, second.AutoLoadFilter });

            // The list is [default, second, third]. RemoveAt(0) leaves [second, third], and
            // Move(1, 0) gives [third, second], which is what the next reload must keep.
            loaded.HotFolders.RemoveAt(0);
            loaded.HotFolders.Move(1, 0);
            loaded = Reload(persistence, loaded);

            Assert.Equal(new[] { "third", "second" }, loaded.HotFolders.Select(f => f.HotFolderName));
            Assert.True(loaded.HotFolders[0].IsRetain);
            // Daily and Rename were never set on "third", so they must come back false while
            // Weekly and Delete come back true.
            Assert.Equal(new object[] { true, false, true, false, "/done" }, new object[] { loaded.HotFolders[0].Weekly, loaded.HotFolders[0].Daily, loaded.HotFolders[0].Delete, loaded.HotFolders[0].Rename, loaded.HotFolders[0].DestinationPath });
        }

        [Fact]
        public void ProfilesAndExpressionsSurviveAReload()
        {
            var profiles = new PersistProfilesSettings();
            var profilesSettings = profiles.GetInstance();
            profilesSettings.QualetoProfiles.Add(new QualetoProfileBase { ProfileName = "Letters", ImagesPerPage = 2, AutocutMultipageGif = true, FileFormat = "Pdf", LayoutFileName = "Letters.config", LoadLayout = true });
            // Single also fails if the reload produced the "Letters" profile twice.
            var letters = Reload(profiles, profilesSettings).QualetoProfiles.Single(p => p.ProfileName == "Letters");
            Assert.Equal(2, letters.ImagesPerPage);
            Assert.True(letters.AutocutMultipageGif);
            // SaveLayoutOnExit was never set, so false is expected.
            Assert.Equal(new object[] { "Letters.config", true, false }, new object[] { letters.LayoutFileName, letters.LoadLayout, letters.SaveLayoutOnExit });

            var store = new PersistExpressionStore();
            var expressions = store.GetInstance();
            // The store starts with two expressions. One is added and the first is removed, so the
            // count stays 2 and the added item must be the last one.
            Assert.Equal(2, expressions.RedactionExpressions.Count);
            expressions.RedactionExpressions.Add(new ExpressionItem { Content = "[0-9]{11}", Description = "Personal number", IsRegex = true });
            expressions.RedactionExpressions.RemoveAt(0);
            var reloaded = Reload(store, expressions).RedactionExpressions;
            Assert.Equal(2, reloaded.Count);
            var added = reloaded.Last();
            Assert.Equal("[0-9]{11}", added.Content);
            Assert.True(added.IsRegex);
        }

        [Fact]
        public void CorruptSettingsFileIsReported()
        {
            // Writes an unclosed XML fragment to the info settings path, which is relative to the
            // fixture's working folder.
            File.WriteAllText(SystemTypes.Properties.Resources.InfoSettingsPath, "<info ver=\"1.0\"><serveraddress>");

            // ThrowsAny also accepts exceptions derived from XmlException.
            Assert.ThrowsAny<XmlException>(() => new PersistInfoSettings().GetInstance());

            // Clear removes the corrupt file, so Exists turns false. It also stops the broken file
            // from reaching the other info settings test in this shared folder.
            new PersistInfoSettings().Clear();
            Assert.False(new PersistInfoSettings().Exists);
        }
    }
}
