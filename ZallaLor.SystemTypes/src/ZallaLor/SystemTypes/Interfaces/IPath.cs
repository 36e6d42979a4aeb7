namespace ZallaLor.SystemTypes.Interfaces
{
    /// <summary>
    /// Represents the IPath interface.
    /// </summary>
    public interface IPath
    {
        /// <summary>
        /// Represents the GetPathRoot method.
        /// </summary>
        /// <param name="path">The Path.</param>
        /// <returns>Returns the location of the documentroot of the path.</returns>
        string GetPathRoot(string path);

        /// <summary>
        /// Gets the Extension method.
        /// </summary>
        /// <param name="documentName">The documentName.</param>
        /// <returns>Returns the extension of the document.</returns>
        string GetExtension(string documentName);

        /// <summary>
        /// Represents the GetFileName method.
        /// </summary>
        /// <param name="path">The Path.</param>
        /// <returns>Returns the file name and extension from a Path.</returns>
        string GetFileName(string path);

        /// <summary>
        /// Represents the GetFileNameWithoutExtension method.
        /// </summary>
        /// <param name="path">The Path.</param>
        /// <returns>Returisn the file name without the extensions from a path.</returns>
        string GetFileNameWithoutExtension(string path);

        /// <summary>
        /// Represents the GetDirectoryName method.
        /// </summary>
        /// <param name="path">The Path.</param>
        /// <returns>Returns information about the path.</returns>
        string GetDirectoryName(string path);

        /// <summary>
        /// Represents the Combine method.
        /// </summary>
        /// <param name="path1">The path1.</param>
        /// <param name="path2">The path2.</param>
        /// <returns>Returns all the paths in one path.</returns>
        string Combine(string path1, string path2);

        /// <summary>
        /// Represents the Combine method.
        /// </summary>
        /// <param name="path1">The path1.</param>
        /// <param name="path2">The path2.</param>
        /// <param name="path3">The path3.</param>
        /// <returns>Returns all the paths in one path.</returns>
        string Combine(string path1, string path2, string path3);
    }
}
