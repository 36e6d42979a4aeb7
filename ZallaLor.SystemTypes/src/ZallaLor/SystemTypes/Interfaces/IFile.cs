namespace ZallaLor.SystemTypes.Interfaces
{
    using System;

    /// <summary>
    /// Abstraction over file-system calls on a file name, so callers can be given a substitute in
    /// place of the real disk. It holds no state; every member takes the file name, and the result
    /// reflects the file as it is at the moment of each call.
    /// </summary>
    public interface IFile
    {
        /// <summary>
        /// Represents the Exists method.
        /// </summary>
        /// <param name="fileName">The File name.</param>
        /// <returns>Returns true if file exists else returns false.</returns>
        bool Exists(string fileName);

        /// <summary>
        /// Represents the Move method.
        /// </summary>
        /// <param name="sourceFileName">The source File Name.</param>
        /// <param name="destinationFileName">The destination File Name.</param>
        void Move(string sourceFileName, string destinationFileName);

        /// <summary>
        /// Represents the Delete method.
        /// </summary>
        /// <param name="fileName">The File name.</param>
        void Delete(string fileName);

        /// <summary>
        /// Represents the GetFileModificationDate method.
        /// </summary>
        /// <param name="fileName">The File name.</param>
        /// <returns>Returns the time of last modification for the file.</returns>
        DateTime GetFileModificationDate(string fileName);

        /// <summary>
        /// Represents the GetLength method.
        /// </summary>
        /// <param name="fileName">The File name.</param>
        /// <returns>Returns the length of the File.</returns>
        long GetLength(string fileName);
    }
}
