/*
 * Tracks the files of the current document set by name and announces each change through the
 * Caliburn.Micro event aggregator on the UI thread. Add and Remove match names ignoring case, and
 * each publishes a FileRepositoryFileEvent, while Clear and Dispose empty the list with one
 * cleared event. The upload flag on each file decides what AnyFilesToUpload reports and which
 * locally produced files CleanTemporaryFiles deletes from disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using Caliburn.Micro;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.Helpers;

public class FileRepository : IFileRepository, IDisposable
{
    private readonly IEventAggregator _eventAggregator;
    private readonly IList<IRepositoryFile> _files = new List<IRepositoryFile>();
    /// <summary>
    /// The read-only wrapper is built once over _files, so Files reflects later adds and removes
    /// without copying the list.
    /// </summary>
    private readonly IReadOnlyCollection<IRepositoryFile> _filesAsReadOnlyCollection;

    public FileRepository(IEventAggregator eventAggregator)
    {
        _eventAggregator = eventAggregator;
        _filesAsReadOnlyCollection =
            new ReadOnlyCollection<IRepositoryFile>(_files);
    }

    /// <summary>
    /// Exact, case-sensitive match; SingleOrDefault throws if two entries share the name.
    /// </summary>
    public IRepositoryFile this[string fileName] =>
        _files.SingleOrDefault(f => string.Compare(f.FileName, fileName) == 0);

    public IReadOnlyCollection<IRepositoryFile> Files => _filesAsReadOnlyCollection;

    public bool AnyFilesToUpload => Files.Any(f => f.MustBeUploaded);

    public IRepositoryFile Add(string fileName, FileSource source, bool mustBeUploaded)
    {
        // Names match ignoring case, so "A.PDF" finds an entry added as "a.pdf". An existing entry
        // is returned as is, keeping its original source and upload flag.
        IRepositoryFile repFile =
            _files.SingleOrDefault(f => f.FileName.Equals(fileName, StringComparison.InvariantCultureIgnoreCase));

        if (repFile != null)
            return repFile;

        repFile = new RepositoryFile(_eventAggregator, fileName, source);
        // The StateChanged event from this call is published before the Added event below.
        repFile.SetMustBeUploaded(mustBeUploaded);
        _files.Add(repFile);

        _eventAggregator.PublishOnUIThread(
            new FileRepositoryFileEvent(repFile, FileRepositoryFileEvent.FileEventType.Added));

        return repFile;
    }

    public void Remove(string fileName)
    {
        IRepositoryFile repFile =
            _files.SingleOrDefault(f => f.FileName.Equals(fileName, StringComparison.InvariantCultureIgnoreCase));

        // An unknown name returns without publishing any event.
        if (repFile == null)
            return;

        _files.Remove(repFile);

        _eventAggregator.PublishOnUIThread(
            new FileRepositoryFileEvent(repFile, FileRepositoryFileEvent.FileEventType.Removed));
    }

    public void Clear(bool deleteOnDisk = true)
    {
        if (deleteOnDisk)
        {
            // Only files this client produced on disk are deleted; other sources are just dropped
            // from the list.
            foreach (IRepositoryFile f in _files.Where(f =>
                         f.Source == FileSource.Scanned || f.Source == FileSource.SpooledImport ||
                         f.Source == FileSource.Devised))
            {
                try
                {
                    // Deletion errors are ignored so the remaining files are still removed and the
                    // list still cleared.
                    File.Delete(f.FileName);
                }
                catch
                {
                }
            }
        }

        _files.Clear();

        // Only this single cleared event is published; no Removed event is raised per file.
        _eventAggregator.PublishOnUIThread(new FileRepositoryClearedEvent());
    }

    public void CleanTemporaryFiles()
    {
        // ToList takes a snapshot because Remove changes _files during the loop. Unlike Clear,
        // Camera files count here, so a Camera file with MustBeUploaded false is deleted here but
        // would stay on disk after Clear.
        foreach (var f in _files.Where(f => !f.MustBeUploaded && IsMadeHere(f)).ToList())
        {
            try
            {
                File.Delete(f.FileName);
            }
            catch
            {
            }
            // Remove still runs when the delete failed, so the entry leaves the list and a Removed
            // event is published.
            Remove(f.FileName);
        }
    }

    private static bool IsMadeHere(IRepositoryFile f) =>
        f.Source == FileSource.Scanned || f.Source == FileSource.SpooledImport || f.Source == FileSource.Devised || f.Source == FileSource.Camera;

    protected void Dispose(bool disposing)
    {
        if (!disposing)
            return;

        // Disposing deletes scanned, spooled-import and devised files from disk.
        Clear();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
