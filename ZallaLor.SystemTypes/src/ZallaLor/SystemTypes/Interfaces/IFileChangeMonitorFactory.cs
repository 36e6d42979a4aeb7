namespace ZallaLor.SystemTypes.Interfaces
{
    using System.Collections.Generic;
    using System.Runtime.Caching;

    /// <summary>
    /// Represents the FileChangeMonitorFactory interface.
    /// </summary>
    public interface IFileChangeMonitorFactory
    {
        /// <summary>
        /// Represents the Create method.
        /// </summary>
        /// <param name="filePaths">The List of File Paths.</param>
        /// <returns>Returns the File change in the monitor.</returns>
        FileChangeMonitor Create(IList<string> filePaths);
    }
}
