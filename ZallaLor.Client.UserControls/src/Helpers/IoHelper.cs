using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// File-system helpers of the folder watcher: top-level files of a folder, and a path on a mapped
    /// network drive written as its UNC path (other paths are returned as they are).
    /// </summary>
    public static class IoHelper
    {
        public static IEnumerable<string> EnumerateFiles(string folder, string searchPattern)
        {
            return Directory.EnumerateFiles(folder, searchPattern, SearchOption.TopDirectoryOnly);
        }

        public static string ConvertToUncPath(this string path)
        {
            if (string.IsNullOrEmpty(path) || path.Length < 2 || path[1] != ':')
                return path;
            try
            {
                var remote = new StringBuilder(512);
                var length = remote.Capacity;
                if (WNetGetConnection(path.Substring(0, 2), remote, ref length) == 0)
                    return remote + path.Substring(2);
            }
            catch (System.Exception e) when (e is System.DllNotFoundException || e is System.EntryPointNotFoundException)
            {
            }
            return path;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetConnection(string localName, StringBuilder remoteName, ref int length);
    }
}
