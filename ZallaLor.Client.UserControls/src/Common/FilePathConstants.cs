using System;
using System.IO;

namespace ZallaLor.Client.UserControls.Common
{
    /// <summary>
    /// Folders the client writes to.
    /// </summary>
    public static class FilePathConstants
    {
        /// <summary>
        /// Where the local server's update installers are downloaded (made when first asked for).
        /// </summary>
        public static string SvUpdatesFolder
        {
            get
            {
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZallaLor", "SvUpdates");
                Directory.CreateDirectory(folder);
                return folder;
            }
        }
    }
}
