using System.IO;

namespace ZallaLor.Client.Common
{
    /// <summary>
    /// File attribute helpers of the client.
    /// </summary>
    public static class FileHelper
    {
        /// <summary>
        /// Clears the read-only attribute of a file, so it can be written again.
        /// </summary>
        public static void RemoveReadOnly(string path)
        {
            var attributes = File.GetAttributes(path);
            File.SetAttributes(path, attributes & ~FileAttributes.ReadOnly);
        }
    }
}
