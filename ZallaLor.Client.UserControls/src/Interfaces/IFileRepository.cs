using System;
using System.Collections.Generic;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.Interfaces
{
    /// <summary>
    /// Disposable, so holders of files must dispose the repository. Files are indexed by file name.
    /// </summary>
    public interface IFileRepository : IDisposable
    {
        IRepositoryFile this[string fileName] { get; }
        IReadOnlyCollection<IRepositoryFile> Files { get; }
        bool AnyFilesToUpload { get; }

        IRepositoryFile Add(string fileName, FileSource source, bool mustBeUploaded);
        void Remove(string fileName);
        /// <summary>
        /// By default clearing also deletes the files on disk; pass false to keep them.
        /// </summary>
        void Clear(bool deleteOnDisk = true);

        /// <summary>Deletes from disk, and drops, the files this client made that are not to be uploaded.</summary>
        void CleanTemporaryFiles();
    }
}
