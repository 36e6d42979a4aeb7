/*
 * Feeds a file repository from a watched folder by debouncing file system notifications. Created,
 * deleted and renamed events are queued per full path under a lock, and each one restarts a short
 * timer, so only the latest event per path counts. When the timer elapses, the whole queue is
 * applied at once: removals drop files the repository knows, and additions of unknown files are
 * added with source FileWatcher once they can be opened exclusively. Files still locked are
 * requeued and retried on the next interval. LoadExistingDocument adds allowed files already
 * present in a folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Timers;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.Helpers
{
    public partial class FolderWatcher : IFolderWatcher
    {
        /// <summary>
        /// StopWatching only turns event raising off and tolerates null; it doesn't dispose the
        /// watcher.
        /// </summary>
        public FileSystemWatcher FileSystemWatcher { get; set; }

        private List<string> _filterExtensions;
        private List<string> _filterFiles;
        private readonly Timer _timer;
        private readonly IFileRepository _fileRepository;
        private bool _noFilter;
        /// <summary>
        /// Static, so one lock is shared by every FolderWatcher instance and their handlers wait on
        /// each other.
        /// </summary>
        private static readonly object Events = new object();
        /// <summary>
        /// Pending events keyed by full path; a later event for the same path replaces the earlier
        /// one.
        /// </summary>
        private readonly Dictionary<string, FileEvent> _fileEvents;

        /// <summary>
        /// The default delay of 31 becomes the timer interval in milliseconds.
        /// </summary>
        public FolderWatcher(IFileRepository fileRepository) : this(fileRepository, 31)
        {
        }

        public FolderWatcher(IFileRepository fileRepository, int eventDelay)
        {
            _fileRepository = fileRepository ?? throw new ArgumentNullException(nameof(fileRepository));
            _fileEvents = new Dictionary<string, FileEvent>();

            _timer = new Timer(eventDelay);
            _timer.Elapsed += TimerOnElapsed;
        }

        /// <summary>
        /// Moves the entries that start with *. or . into the result, stripping asterisks and
        /// lowercasing them, and removes them from the caller's collection. For example, {*.PDF,
        /// scan.txt} returns [.pdf] and leaves {scan.txt}; null stands for no extension entries.
        /// </summary>
        private static List<string> GetFilterExtensions(ICollection<string> parts)
        {
            var extensions = new List<string>();
            foreach (var part in parts.ToList())
            {
                if (!part.StartsWith("*.") && !part.StartsWith("."))
                    continue;

                extensions.Add(part.Trim(new[] { '*' }).ToLower());

                parts.Remove(part);
            }

            if (!extensions.Any()) return null;
            return extensions;
        }

        public void LoadExistingDocument(string folder)
        {
            // Every allowed file is added and marked for upload, with no check for entries already
            // in the repository.
            foreach (var file in IoHelper.EnumerateFiles(folder, "*").Where(FileIsAllowed))
            {
                _fileRepository.Add(file, FileSource.FileWatcher, true);
            }
        }

        /// <summary>
        /// Only the no-credential path is supported: a null or empty userName delegates, any other
        /// throws, and domain and password are not used.
        /// </summary>
        public void StartWatching(string folder, string filter, string userName, string domain, string password, bool loadExisting)
        {
            if (string.IsNullOrEmpty(userName))
            {
                StartWatching(folder, filter, loadExisting);
                return;
            }

            throw new ArgumentException("userName");
        }

        public void StopWatching()
        {
            if (FileSystemWatcher != null)
                FileSystemWatcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// A rename is queued as a removal of the old path plus an addition of the new one, so a
        /// tracked file leaves the repository and is re-added under its new name if allowed. Events
        /// arriving after disposal are ignored.
        /// </summary>
        private void FileSystemWatcherOnRenamed(object sender, RenamedEventArgs e)
        {
            try
            {
                AddFileEvent(e.OldFullPath, new FileEvent(e.OldName, FileEvent.FileEventType.Removed));
                AddFileEvent(e.FullPath, new FileEvent(e.Name, FileEvent.FileEventType.Added));
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void FileSystemWatcherOnDeleted(object sender, FileSystemEventArgs e)
        {
            try
            {
                AddFileEvent(e.FullPath, new FileEvent(e.Name, FileEvent.FileEventType.Removed));
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void FileSystemWatcherOnCreated(object sender, FileSystemEventArgs e)
        {
            try
            {
                // Blocks for up to 5 milliseconds waiting for a further creation, ignoring the
                // result, before queuing this one.
                FileSystemWatcher.WaitForChanged(WatcherChangeTypes.Created, 5);
                AddFileEvent(e.FullPath, new FileEvent(e.Name, FileEvent.FileEventType.Added));
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void AddFileEvent(string fullPath, FileEvent fileEvent)
        {
            // Only additions are filtered, so removals of any path still reach the repository.
            if (fileEvent.EventType == FileEvent.FileEventType.Added && !FileIsAllowed(fullPath))
                return;

            lock (Events)
            {
                if (_fileEvents.ContainsKey(fullPath))
                    _fileEvents.Remove(fullPath);

                _fileEvents[fullPath] = fileEvent;
            }
            // Each event pushes processing back, e.g. with 31 ms a burst of events 10 ms apart is
            // applied once, 31 ms after the last.
            StartTimer();
        }

        private void StartTimer()
        {
            // Stopping and restarting resets the countdown to a full interval.
            _timer.Stop();
            _timer.Start();
        }

        private void TimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            // Stopped first, so no second elapsed call starts while this batch runs.
            _timer.Stop();

            lock (Events)
            {
                // Snapshot and clear, so locked files can be written back into the queue during
                // the loop.
                var events = _fileEvents.ToList();
                _fileEvents.Clear();
                foreach (var fileEvent in events)
                {
                    // Matches repository entries by name, ignoring case.
                    var document = _fileRepository.Files.SingleOrDefault(f => string.Compare(f.FileName, fileEvent.Key, StringComparison.InvariantCultureIgnoreCase) == 0);

                    // A removal for an unknown path and an addition for a known path both do
                    // nothing.
                    if (document != null && fileEvent.Value.EventType == FileEvent.FileEventType.Removed)
                    {
                        _fileRepository.Remove(document.FileName);
                    }

                    if ((document == null && fileEvent.Value.EventType == FileEvent.FileEventType.Added))
                    {
                        // Locked files are requeued with the same event rather than added.
                        if (IsFileLocked(fileEvent.Key))
                            _fileEvents[fileEvent.Key] = fileEvent.Value;
                        else
                            _fileRepository.Add(fileEvent.Key, FileSource.FileWatcher, true);
                    }
                }

                // Restarts only if something was requeued, so locked files are retried each
                // interval until they open.
                if (_fileEvents.Any())
                    StartTimer();
            }
        }

        public static bool IsFileLocked(string file)
        {
            try
            {
                // Opening with FileShare.None fails while any other handle is open. A missing file
                // throws FileNotFoundException, which is an IOException, so it also reads as
                // locked.
                using (var stream = new FileStream(file.ConvertToUncPath(), FileMode.Open, FileAccess.Read, FileShare.None))
                    stream.Close();
            }
            catch (IOException)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Immutable record of a file's name and whether it was added or removed; the queue keys it
        /// by full path.
        /// </summary>
        public class FileEvent
        {
            private readonly string _name;
            private readonly FileEventType _eventType;

            public string Name
            {
                get { return _name; }
            }

            public FileEventType EventType
            {
                get { return _eventType; }
            }

            public FileEvent(string name, FileEventType eventType)
            {
                _name = name;
                _eventType = eventType;
            }

            public enum FileEventType
            {
                Added,
                Removed
            }
        }
    }
}
