/*
 * Calls IpcServer.SendDocuments directly with a fresh FileRepository and reads back its Files, so
 * each test follows one incoming path to the entries it yields. Every test builds its files under
 * its own temporary root, which Dispose removes. The settings argument is null except in the
 * exclusion test.
 */
using System;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using Xunit;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.Desktop.Tests
{
    // What reaches the file repository when a path comes in, from the command line (-o/-i) or from a later instance
    // over the pipe (IpcServer.SendDocuments). Mono has no message-mode named pipes, so the pipe itself is reviewed.
    public class IpcServerTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own root, named by a
        /// fresh GUID.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "IpcServerTests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Every test creates the root before it ends, so the recursive delete finds it and doesn't
        /// throw.
        /// </summary>
        public void Dispose() => Directory.Delete(_root, true);

        [Fact]
        public void AFolderGoesInFileByFileWithItsMetadataFileMarked()
        {
            // The folder's name is read after the last backslash, as on Windows.
            var folder = Path.Combine(_root, @"scans\Batch7");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "page1.tif"), "1");
            // The metadata file's name matches the folder's only when case is ignored, so the
            // assertion expects a case-insensitive match.
            File.WriteAllText(Path.Combine(folder, "BATCH7.json"), "{}");
            var repository = new FileRepository(new EventAggregator());

            IpcServer.SendDocuments(repository, folder, true, FileSource.File, null);

            // Each entry becomes its file name tagged with its role, and sorting the names makes
            // the check independent of the order the files were added in.
            Assert.Equal(new[] { "BATCH7.json:metadata", "page1.tif:upload" },
                repository.Files.Select(f => Path.GetFileName(f.FileName) + (f.IsMetadataFile ? ":metadata" : f.MustBeUploaded ? ":upload" : "")).OrderBy(n => n));
            Assert.All(repository.Files, f => Assert.Equal(FileSource.File, f.Source));
        }

        [Fact]
        public void AFileGoesInAloneAndAMissingPathIsIgnored()
        {
            Directory.CreateDirectory(_root);
            var file = Path.Combine(_root, "one.pdf");
            File.WriteAllText(file, "1");
            var repository = new FileRepository(new EventAggregator());

            IpcServer.SendDocuments(repository, Path.Combine(_root, "gone.pdf"), false, FileSource.Open, null);
            IpcServer.SendDocuments(repository, file, false, FileSource.Open, null);

            Assert.Equal(file, Assert.Single(repository.Files).FileName);
        }

        [Fact]
        public void AScannedFileInAnExcludedFolderIsDeletedAndAnExcludedExtensionSkipped()
        {
            var excluded = Path.Combine(_root, "tmp");
            Directory.CreateDirectory(excluded);
            string Write(string path) { File.WriteAllText(path, "1"); return path; }
            var inExcluded = Write(Path.Combine(excluded, "a.pdf"));
            var skipped = Write(Path.Combine(_root, "b.bak"));
            var kept = Write(Path.Combine(_root, "c.pdf"));
            var settings = new ZallaLor.Client.Settings.InputSettings { ExcludedDirectories = new[] { excluded }, ExcludedExtensions = new[] { ".bak", ".tmp" } };
            var repository = new FileRepository(new EventAggregator());

            foreach (var file in new[] { inExcluded, skipped, kept })
                IpcServer.SendDocuments(repository, file, false, FileSource.ExternalMemory, settings);

            // Each file passes through the settings. The one under an excluded directory is
            // deleted from disk. The one with an excluded extension stays on disk but is not
            // added. Only the last file reaches the repository.
            Assert.False(File.Exists(inExcluded));
            Assert.True(File.Exists(skipped));
            Assert.Equal(kept, Assert.Single(repository.Files).FileName);
        }
    }
}
