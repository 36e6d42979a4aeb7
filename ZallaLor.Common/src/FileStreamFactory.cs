/*
 * Implements IFileStreamFactory by opening a FileStream with the mode, access and sharing the
 * caller passes; the caller owns the returned stream and must dispose it.
 */
using System.IO;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Common
{
    public class FileStreamFactory : IFileStreamFactory
    {
        #region IFileStreamFactory Members

        public Stream GetFileStream(string fileName, FileMode fileMode)
        {
            // With no access argument FileStream opens read-write, or write-only for Append.
            return new FileStream(fileName, fileMode);
        }

        public Stream GetFileStream(string fileName, FileMode fileMode, FileAccess fileAccess)
        {
            return new FileStream(fileName, fileMode, fileAccess);
        }

        public Stream GetFileStream(string fileName, FileMode fileMode, FileAccess fileAccess, FileShare fileShare)
        {
            return new FileStream(fileName, fileMode, fileAccess, fileShare);
        }

        #endregion
    }
}
