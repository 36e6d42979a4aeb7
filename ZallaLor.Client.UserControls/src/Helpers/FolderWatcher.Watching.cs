/*
 * Sets up the watching of one folder. StartWatching parses the filter into the fields that
 * FileIsAllowed reads, replaces any earlier FileSystemWatcher with one that raises created,
 * deleted and renamed events, and can load the files already in the folder. Dispose releases the
 * watcher and the timer.
 */
using System;
using System.IO;
using System.Linq;

namespace ZallaLor.Client.UserControls.Helpers
{
    public partial class FolderWatcher
    {
        /// <summary>
        /// The filter is a list of patterns separated by "|" or ";": "*.pdf" and ".pdf" allow an
        /// extension, other entries allow a file name; "*", "*.*" or no filter allow every file.
        /// </summary>
        public void StartWatching(string folder, string filter, bool loadExisting)
        {
            // Example: "*.PDF; scan.tif|" gives the parts "*.PDF" and "scan.tif"; empty entries
            // and blanks are dropped.
            var parts = (filter ?? string.Empty).Split(new[] { '|', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim()).Where(p => p.Length > 0).ToList();
            _noFilter = parts.Count == 0 || parts.Any(p => p == "*" || p == "*.*");
            _filterExtensions = GetFilterExtensions(parts);
            // Every part is also kept lowercased as a whole file name, so matching ignores letter
            // case.
            _filterFiles = parts.Select(p => p.ToLower()).ToList();

            StopWatching();
            FileSystemWatcher?.Dispose();
            FileSystemWatcher = new FileSystemWatcher(folder);
            FileSystemWatcher.Created += FileSystemWatcherOnCreated;
            FileSystemWatcher.Deleted += FileSystemWatcherOnDeleted;
            FileSystemWatcher.Renamed += FileSystemWatcherOnRenamed;
            FileSystemWatcher.EnableRaisingEvents = true;

            // The watcher is already raising events, so a file created while the existing ones
            // load is not missed.
            if (loadExisting)
                LoadExistingDocument(folder);
        }

        private bool FileIsAllowed(string fullPath)
        {
            if (_noFilter)
                return true;
            if (_filterExtensions != null && _filterExtensions.Contains(Path.GetExtension(fullPath).ToLower()))
                return true;
            return _filterFiles != null && _filterFiles.Contains(Path.GetFileName(fullPath).ToLower());
        }

        public void Dispose()
        {
            StopWatching();
            FileSystemWatcher?.Dispose();
            FileSystemWatcher = null;
            _timer.Dispose();
        }
    }
}
