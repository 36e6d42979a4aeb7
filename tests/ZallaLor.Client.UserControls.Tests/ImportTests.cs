/*
 * Drives FileRepository and FolderWatcher against a private temporary folder and records every
 * repository event as text in _seen. xUnit makes a new instance for each test, so each test gets a
 * new folder, aggregator and repository, and Dispose deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Caliburn.Micro;
using Xunit;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.Tests
{
    public class ImportTests : IHandle<FileRepositoryFileEvent>, IHandle<FileRepositoryClearedEvent>, IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "uc-import-" + Guid.NewGuid().ToString("N"));
        private readonly EventAggregator _events = new EventAggregator();
        private readonly List<string> _seen = new List<string>();
        private readonly FileRepository _repository;

        public ImportTests()
        {
            Directory.CreateDirectory(_folder);
            // The class subscribes before the repository exists, so no event raised by the
            // repository can be missed.
            _events.Subscribe(this);
            _repository = new FileRepository(_events);
        }

        /// <summary>
        /// Records an entry such as "Added scan.pdf": the event type and the bare file name.
        /// </summary>
        public void Handle(FileRepositoryFileEvent message) =>
            _seen.Add(message.EventType + " " + Path.GetFileName(message.RepositoryFile.FileName));

        public void Handle(FileRepositoryClearedEvent message) => _seen.Add("Cleared");

        private string Write(string name)
        {
            var path = Path.Combine(_folder, name);
            File.WriteAllText(path, name);
            return path;
        }

        /// <summary>
        /// Polls up to 100 times, 100 ms apart (about 10 s), and returns quietly on timeout; the
        /// asserts that follow report the failure.
        /// </summary>
        private static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 100 && !condition(); i++)
                Thread.Sleep(100);
        }

        [Fact]
        public void A_hot_folder_adds_existing_and_dropped_files_its_filter_allows()
        {
            Write("old.pdf");
            Write("old.txt");
            using (var watcher = new FolderWatcher(_repository))
            {
                // Two patterns joined by '|'. Expected: old.pdf, which was there before watching;
                // new.PDF, since the match ignores case; and invoice.xml by its exact name.
                // Neither .txt file is expected.
                watcher.StartWatching(_folder, "*.pdf | invoice.xml", true);
                Write("new.PDF");
                Write("invoice.xml");
                Write("new.txt");

                WaitFor(() => _repository.Files.Count >= 3);
                // Gives any late event for new.txt time to arrive before the watcher is disposed,
                // so a wrongly added file would show up in the assert.
                Thread.Sleep(300);
            }

            Assert.Equal(new[] { "invoice.xml", "new.PDF", "old.pdf" }, _repository.Files.Select(f => Path.GetFileName(f.FileName)).OrderBy(n => n));
            Assert.All(_repository.Files, f => Assert.Equal((FileSource.FileWatcher, true), (f.Source, f.MustBeUploaded)));
        }

        [Fact]
        public void A_file_deleted_from_the_hot_folder_leaves_the_repository()
        {
            var file = Write("gone.pdf");
            using (var watcher = new FolderWatcher(_repository))
            {
                watcher.StartWatching(_folder, "*.pdf", true);
                File.Delete(file);
                WaitFor(() => _repository.Files.Count == 0);
            }

            Assert.Empty(_repository.Files);
            // The deletion is reported as a Removed event for the file.
            Assert.Equal("Removed gone.pdf", _seen.Last());
        }

        [Fact]
        public void The_repository_keeps_one_entry_per_name_and_clears_only_the_files_it_made()
        {
            var scanned = Write("scan.pdf");
            var opened = Write("letter.pdf");
            var first = _repository.Add(scanned, FileSource.Scanned, true);
            // Adding a stored path again returns the same entry, with its first source, and raises
            // no events; _seen below holds only four entries.
            Assert.Same(first, _repository.Add(scanned, FileSource.Open, false));
            _repository.Add(opened, FileSource.Open, true).SetIsMetadataFile(true);

            Assert.True(_repository[opened].IsMetadataFile);
            // Each new file raises StateChanged before Added.
            Assert.Equal(new[] { "StateChanged scan.pdf", "Added scan.pdf", "StateChanged letter.pdf", "Added letter.pdf" }, _seen);

            _repository.Clear();

            Assert.Empty(_repository.Files);
            Assert.Equal("Cleared", _seen.Last());
            // Clear deleted the scanned file from disk but left the file that was opened.
            Assert.False(File.Exists(scanned));
            Assert.True(File.Exists(opened));
        }

        [Fact]
        public void A_name_that_only_starts_like_a_stored_one_is_a_file_of_its_own()
        {
            var longer = Write("report.pdf.txt");
            var report = Write("report.pdf");
            _repository.Add(longer, FileSource.Open, true);

            // "report.pdf" is a prefix of the stored "report.pdf.txt", yet it gets its own entry,
            // and removing it leaves the longer one.
            Assert.Equal(report, _repository.Add(report, FileSource.Open, true).FileName);
            _repository.Remove(report);

            Assert.Equal(longer, Assert.Single(_repository.Files).FileName);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }
    }
}
