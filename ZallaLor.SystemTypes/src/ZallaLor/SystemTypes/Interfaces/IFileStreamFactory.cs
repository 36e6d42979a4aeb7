namespace ZallaLor.SystemTypes.Interfaces
{
    using System.IO;

    /// <summary>
    /// Represents the IFileStreamFactory interface.
    /// </summary>
    public interface IFileStreamFactory
    {
        /// <summary>
        /// Represents the GetFileStream method.
        /// </summary>
        /// <param name="fileName">The File name.</param>
        /// <param name="fileMode">The FileMode.</param>
        /// <returns>Returns the stream for a file.</returns>
        Stream GetFileStream(string fileName, FileMode fileMode);

        /// <summary>
        /// Represents the GetFileStream method.
        /// </summary>
        /// <param name="fileName">The File name.</param>
        /// <param name="fileMode">The FileMode.</param>
        /// <param name="fileAccess">The FileAccess.</param>
        /// <returns>Returns the stream for a file.</returns>
        Stream GetFileStream(string fileName, FileMode fileMode, FileAccess fileAccess);

        /// <summary>
        /// Represents the GetFileStream method.
        /// </summary>
        /// <param name="fileName">The File name.</param>
        /// <param name="fileMode">The FileMode.</param>
        /// <param name="fileAccess">The FileAccess.</param>
        /// <param name="fileShare">The FileShare.</param>
        /// <returns>Returns the stream for a file.</returns>
        Stream GetFileStream(string fileName, FileMode fileMode, FileAccess fileAccess, FileShare fileShare);
    }
}
