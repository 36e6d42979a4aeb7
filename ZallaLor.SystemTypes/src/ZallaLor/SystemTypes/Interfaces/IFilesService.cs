namespace ZallaLor.SystemTypes.Interfaces
{
    using System;

    /// <summary>
    /// Represents IFilesService interface.
    /// </summary>
    public interface IFilesService
    {
        /// <summary>
        /// Represents the GetFile method.
        /// </summary>
        /// <param name="fileName">The File name.</param>
        /// <returns>Returns the bye array of a file.</returns>
        byte[] GetFile(string fileName);

        /// <summary>
        /// Represents the GetFileModificationDate method.
        /// </summary>
        /// <param name="fileName">The File name.</param>
        /// <returns>Returns the date of the last file modification otherwise null.</returns>
        DateTime? GetFileModificationDate(string fileName);
    }
}
