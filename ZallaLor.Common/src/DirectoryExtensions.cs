/*
 * Static helpers over System.IO.Directory that remove, empty and search directories, emptying
 * recursively and filtering files by a regular expression or several wildcard patterns.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace ZallaLor.Common
{
    public static class DirectoryExtensions
    {

        public static void DeleteDirectory(string targetDirectory)
        {
            if (System.IO.Directory.Exists(targetDirectory))
                System.IO.Directory.Delete(targetDirectory, true);
        }

        public static void ClearDirectory(string targetDirectory)
        {
            if (!System.IO.Directory.Exists(targetDirectory))
                return;

            var files = System.IO.Directory.GetFiles(targetDirectory);
            var subDirs = System.IO.Directory.GetDirectories(targetDirectory);

            foreach (var file in files)
            {
                // Resetting attributes lets read-only files be deleted; subdirectories are emptied
                // by the recursion but not removed.
                System.IO.File.SetAttributes(file, FileAttributes.Normal);
                System.IO.File.Delete(file);
            }

            foreach (var sdir in subDirs)
            {
                ClearDirectory(sdir);
            }
        }

        public static IEnumerable<string> GetFiles(string path, string searchPatternExpression = "", SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // The regex is tested against the extension with its dot, e.g. \.txt$ matches a.txt;
            // the default empty pattern matches every file.
            var reSearchPattern = new Regex(searchPatternExpression);
            return System.IO.Directory.GetFiles(path, "*", searchOption).Where(file => reSearchPattern.IsMatch(System.IO.Path.GetExtension(file)));
        }

        public static IEnumerable<string> GetFiles(string path, string[] searchPatternExpressions, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            // Patterns run in parallel, so results have no fixed order and a file matching two
            // patterns appears twice.
            return searchPatternExpressions.AsParallel().SelectMany(searchPattern => System.IO.Directory.GetFiles(path, searchPattern, searchOption));
        }
    }
}
