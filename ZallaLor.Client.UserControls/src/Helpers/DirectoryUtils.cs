using System.IO;
using System.Net;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Folder checks for the upload to a folder; a network folder (\\server\share\...) is opened with its credential
    /// before it is created.
    /// </summary>
    public static class DirectoryUtils
    {
        public static bool DirectoryExists(string path) => Directory.Exists(path);

        public static void CreateDirectory(string path, NetworkCredential credential)
        {
            if (path.StartsWith(@"\\"))
            {
                NetworkShareAccesser.Access(path, credential);
            }

            Directory.CreateDirectory(path);
        }
    }
}
