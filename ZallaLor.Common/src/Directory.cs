/*
 * Forwards each IDirectory call unchanged to System.IO.Directory, so code written against the
 * interface reaches the real file system through this class and can be given another
 * implementation instead.
 */
using System.Collections.Generic;
using System.IO;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Common
{
    public class Directory : IDirectory
    {
        #region IDirectory Members

        public bool Exists(string path)
        {
            return System.IO.Directory.Exists(path);
        }

        public DirectoryInfo CreateDirectory(string path)
        {
            return System.IO.Directory.CreateDirectory(path);
        }

        public IEnumerable<string> GetDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            return System.IO.Directory.GetDirectories(path, searchPattern, searchOption);
        }

        public IEnumerable<string> GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            return System.IO.Directory.GetFiles(path, searchPattern, searchOption);
        }

        public void DeleteDirectory(string path)
        {
            // Without the recursive flag only an empty directory is removed; one with contents
            // makes Delete throw IOException.
            System.IO.Directory.Delete(path);
        }

        #endregion
    }
}
