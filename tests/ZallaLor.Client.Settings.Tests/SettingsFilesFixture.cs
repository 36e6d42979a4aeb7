using System;
using System.IO;
using Xunit;

namespace ZallaLor.Client.Settings.Tests
{
    /// <summary>
    /// The settings files are named relative to the working folder: the tests of this collection run in a
    /// temporary one.
    /// </summary>
    public sealed class SettingsFilesFixture : IDisposable
    {
        private readonly string _previous = Environment.CurrentDirectory;

        public SettingsFilesFixture()
        {
            Folder = Path.Combine(Path.GetTempPath(), "settings-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.CurrentDirectory = Folder;
        }

        public string Folder { get; }

        public void Dispose()
        {
            Environment.CurrentDirectory = _previous;
            Directory.Delete(Folder, true);
        }
    }

    [CollectionDefinition("settings files")]
    public class SettingsFilesCollection : ICollectionFixture<SettingsFilesFixture>
    {
    }
}
