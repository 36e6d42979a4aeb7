/*
 * Tracks one repository file's upload state, kept in primary-constructor parameters.
 * SetMustBeUploaded publishes a StateChanged FileRepositoryFileEvent on the UI thread so listeners
 * refresh, while SetIsMetadataFile publishes nothing.
 */
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.Helpers;

public class RepositoryFile(IEventAggregator eventAggregator, string fileName, FileSource source) : IRepositoryFile
{
    public string FileName
    {
        get { return fileName; }
    }

    public FileSource Source
    {
        get { return source; }
    }

    public bool MustBeUploaded { get; private set; }

    public bool IsMetadataFile { get; private set; }
    
    public void SetMustBeUploaded(bool state)
    {
        MustBeUploaded = state;
        eventAggregator.PublishOnUIThread(
            new FileRepositoryFileEvent(this, FileRepositoryFileEvent.FileEventType.StateChanged));
    }
    
    public void SetIsMetadataFile(bool state)
    {
        IsMetadataFile = state;
    }

    public bool Exists => System.IO.File.Exists(fileName);

    /// <summary>
    /// Recomputed from disk on each read, and the first matching case wins: a missing file is
    /// DeletedFromDevice even when flagged, and an existing metadata file is Skipped whatever
    /// MustBeUploaded says.
    /// </summary>
    public DocumentUploadState Status =>
        !Exists ? DocumentUploadState.DeletedFromDevice
        : IsMetadataFile ? DocumentUploadState.Skipped
        : MustBeUploaded ? DocumentUploadState.Toupload : DocumentUploadState.Imported;
}
