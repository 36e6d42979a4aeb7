using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.Interfaces
{
    /// <summary>
    /// A file held in the repository, with flags that mark it for upload and as metadata.
    /// </summary>
    public interface IRepositoryFile
    {
        string FileName { get; }

        FileSource Source { get; }

        bool MustBeUploaded { get; }

        void SetMustBeUploaded(bool state);

        bool IsMetadataFile { get; }

        void SetIsMetadataFile(bool state);

        /// <summary>Whether the file is still on disk.</summary>
        bool Exists { get; }

        /// <summary>Where the file stands: gone from disk, a metadata file (skipped), to upload or just imported.</summary>
        DocumentUploadState Status { get; }
    }
}
