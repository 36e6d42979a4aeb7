/*
 * Finds or replaces characters that Windows forbids in file names and folder paths, and puts '~'
 * in place of each one it replaces. Single names and sub-paths share one replace loop with
 * different character sets. Full paths have their own loop so that a leading drive colon survives.
 * The find methods trim their input, treat null as empty and return each offending character once,
 * in the order of the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class IllegalCharacterUtils
    {
        public static readonly char[] IllegalPathCharacters = new char[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' };
        public static readonly char[] IllegalFileCharacters = new char[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|' };
        /// <summary>
        /// Same characters as the path set plus one extra character; sub-path and full path
        /// handling use it.
        /// </summary>
        private static readonly char[] IllegalPathCharactersWithExtras = new char[] { '/', '\\', ':', '*', '?', '"', '<', '>', '|', (char)172 };

        public static string ReplaceFilename(string fileName)
        {
            return ReplaceRelative(fileName, IllegalFileCharacters);
        }

        public static string ReplaceSubPath(string fileName)
        {
            return ReplaceRelative(fileName, IllegalPathCharactersWithExtras);
        }

        private static string ReplaceRelative(string fileName, char[] illegalCharacters)
        {
            var str = new StringBuilder(fileName.Length);
            for (var i = 0;i < fileName.Length;i += 1)
            {
                var t = fileName[i];
                // A character is kept when it matches nothing in the set and replaced otherwise,
                // so "a:b" becomes "a~b".
                str.Append((illegalCharacters.All(c => c != t)) ? t : '~');
            }
            return str.ToString();
        }

        public static string ReplacePath(string pathName)
        {
            var str = new StringBuilder(pathName.Length);
            var index = 0;
            // True only when the first character is a letter A–Z in either case and the second is
            // a colon, as in "d:".
            var hasDriveLetter = (pathName.Length >= 2 && char.ToUpper(pathName[0]) >= 'A' && char.ToUpper(pathName[0]) <= 'Z' && pathName[1] == ':') ? true : false;
            for (var i = 0;i < pathName.Length;i += 1)
            {
                var t = pathName[i];
                // index always equals i + 1, so index 2 means the second character.
                index = index + 1;
                if (t == ':')
                {
                    // Only a drive colon in the second position survives: "C:a:b" gives "C:a~b"
                    // and "1:x" gives "1~x". Slashes are in the set too, so "C:\a" gives "C:~a".
                    if (index == 2)
                        str.Append(hasDriveLetter ? t : '~');
                    else
                        str.Append('~');
                }
                else
                    str.Append((IllegalPathCharactersWithExtras.All(c => c != t)) ? t : '~');
            }
            return str.ToString();
        }
        private static IEnumerable<char> IntFindIllegalPathCharacters(string path)
        {
            return IllegalPathCharactersWithExtras
                .Where(c => path.Contains(c))
                .Distinct();
        }

        /// <summary>
        /// Function to find illegal characters for subfolder path
        /// </summary>
        /// <param name="path">path to check for illegal characters</param>
        /// <returns>enumerator - enumerator of illegal characters contained in path</returns>
        public static IEnumerable<char> FindIllegalPathCharacters(string path)
        {
            path = (path?.Trim() ?? String.Empty);

            // Drops a leading drive prefix so that its colon isn't reported; "C:a?b" is checked as
            // "a?b".
            path = ((path.Length >= 2 && char.ToUpper(path[0]) >= 'A' && char.ToUpper(path[0]) <= 'Z' && path[1] == ':') ? new string(path.Skip(2).ToArray()) : path);
            return IntFindIllegalPathCharacters(path);
        }

        /// <summary>
        /// Function to find illegal characters for filename
        /// </summary>
        /// <param name="fileName">filename to check for illegal characters</param>
        /// <returns>enumerator - enumerator of illegal characters contained in filename</returns>
        public static IEnumerable<char> FindIllegalFileCharacters(string fileName)
        {
            fileName = (fileName?.Trim() ?? String.Empty);
            // Results follow the set's order, not the text's, so "a?b*?" yields '*' then '?'.
            return IllegalFileCharacters
                .Where(c => fileName.Contains(c))
                .Distinct();
        }
    }
}
