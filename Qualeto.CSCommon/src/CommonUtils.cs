using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Media.Imaging;

namespace Qualeto.CSCommon
{
    public static class CommonUtils
    {
        /// <summary>
        /// Replaces illegal characters with a space character.
        /// Qualeto filenames cannot contain /\?&gt;&lt;"|* characters.
        /// </summary>
        /// <param name="filename">File name to process.</param>
        /// <returns>Processed file name.</returns>
        public static string ReplaceIllegalFilenameCharacters(string filename)
        {
            // Uses the platform's invalid file name set, which includes the path separators.
            // Passing a full path therefore also turns its backslashes into spaces.
            var illegalFilenameCharacters = Path.GetInvalidFileNameChars();
            var result = new StringBuilder();
            foreach (var character in filename)
            {
                bool isLegal = true;
                foreach (var illegalCharacter in illegalFilenameCharacters.Where(d => character == d)) //should be a single iteration only
                {
                    isLegal = false;
                }
                // Each invalid character becomes one space, so the length stays the same. Example:
                // "a/b?.txt" becomes "a b .txt".
                result.Append(isLegal ? character : ' ');
            }
            return result.ToString();
        }
        /// <summary>
        /// Returns filename without extension and extension using out parameter.
        /// </summary>
        /// <param name="filename">File name to process.</param>
        /// <param name="extension">Output parameter that contains file name extension.</param>
        /// <returns>Filename without extension.</returns>
        public static string GetFilenameWithoutExtension(string filename, out string extension)
        {
            // Only a dot after the last backslash starts an extension. "C:\dir.v2\file" has none,
            // and "archive.tar.gz" splits into "archive.tar" and "gz".
            int dotPosition = filename.LastIndexOf('.');
            if (dotPosition == -1 || filename.LastIndexOf('\\') > dotPosition)
            {
                extension = "";
                return filename;
            }
            else
            {
                // The extension is returned without its dot. A trailing dot gives an empty
                // extension.
                extension = filename.Substring(dotPosition + 1, filename.Length - (1 + dotPosition));
                return filename.Substring(0, dotPosition);
            }
        }
        /// <summary>
        /// Returns filename without extension.
        /// </summary>
        /// <param name="filename">File name to process.</param>
        /// <returns>Filename without extension.</returns>
        public static string GetFilenameWithoutExtension(string filename)
        {
            string extension;
            return GetFilenameWithoutExtension(filename, out extension);
        }

        /// <summary>
        /// Checks if "filename_x.extension" file exists starting from x=0.
        /// </summary>
        /// <param name="filename">File name to process.</param>
        /// <param name="fileExists">Function that returns if file exists.</param>
        /// <returns>The first free file name.</returns>
        public static string GetUniqueFilename(string filename, Func<string, bool> fileExists)
        {
            string newFilename = filename;
            string extension;
            // Keeps going until fileExists returns false, so a callback that always returns true
            // never ends the loop.
            while (fileExists(newFilename))
            {
                // Each try appends another "_1" rather than counting up. "a.txt" becomes
                // "a_1.txt", then "a_1_1.txt".
                newFilename = GetFilenameWithoutExtension(newFilename, out extension) + "_1" + (String.IsNullOrEmpty(extension) ? "" : "." + extension);
            }
            return newFilename;
        }

        /// <summary>
        /// Checks if "filename_x.extension" file exists starting from x=0.
        /// </summary>
        /// <param name="filename">File name to process.</param>
        /// <returns>The first free file name.</returns>
        public static string GetUniqueFilename(string filename)
        {
            Func<string, bool> fileExists = filenameToTest => File.Exists(filenameToTest);
            return GetUniqueFilename(filename, fileExists);
        }

        /// <summary>
        /// Creates directory including all not existing subdirectories.
        /// </summary>
        /// <param name="path">Directory to create.</param>
        /// <returns>True when all directories and subdirectories are created. False in case of an error.</returns>
        public static bool CreateDirectories(string path)
        {
            try
            {
                // Does nothing and still returns true when the directory already exists.
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Deletes directory and all files and subdirectories.
        /// </summary>
        /// <param name="path">Directory to delete.</param>
        /// <returns>True when all directories and subdirectories are deleted. False in case of an error.</returns>
        public static bool DeleteDirectory(string path)
        {
            try
            {
                Directory.Delete(path, true);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Clears directory content.
        /// </summary>
        /// <param name="path">Directory which content to clear.</param>
        /// <returns>True when content is deleted. False in case of an error.</returns>
        public static bool ClearDirectory(string path)
        {
            try
            {
                // Files are removed first, then subdirectories. An exception stops the run
                // partway, and anything deleted before it stays deleted.
                var files = Directory.GetFiles(path);
                for (var index = 0; index < files.Length; index++)
                {
                    File.Delete(files[index]);
                }
                var directories = Directory.GetDirectories(path);
                for (var index = 0; index < directories.Length; index++)
                {
                    DeleteDirectory(directories[index]);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Generates GUID with zero subvalue and proper format ("{xxxx····-xxx·-···x-·xxx-xxxxxxxxxxxx}").
        /// Generated GUID looks as follows: {42F87BA6-4FB1-44C1-A06E-ABE0B5D7F5F5}
        /// General format passed as string parameter can be any of: N, D, B, P, X.
        /// </summary>
        /// <param name="format">General format which represents the formatting options to use when serializing the Guid.</param>
        /// <returns>Newly generated GUID.</returns>
        public static string NewGuid(string format)
        {
            var guid = Guid.NewGuid();
            return guid.ToString(format);
        }

        /// <summary>
        /// Checks if file with given path exists.
        /// </summary>
        /// <param name="filename">Path to a file to test.</param>
        /// <returns>True if file exists on disk.</returns>
        public static bool FileExists(string filename)
        {
            return File.Exists(filename);
        }
        /// <summary>
        /// Loads embedded resource stream from current assembly executing calling method.
        /// </summary>
        /// <param name="resourceName">Resource name.</param>
        /// <returns>Resource stream.</returns>
        // Inlining is disabled to make sure GetCallingAssembly()
        // always returns the caller's assembly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Stream LoadEmbeddedStream(EmbeddedResourceName resourceName)
        {
            return LoadEmbeddedStream(Assembly.GetCallingAssembly(), (string)resourceName);
        }
        /// <summary>
        /// Loads embedded resource stream from specified assembly.
        /// </summary>
        /// <param name="assembly">Assembly from which resource is loaded.</param>
        /// <param name="resourceName">Resource name.</param>
        /// <returns>Resource stream.</returns>
        public static Stream LoadEmbeddedStream(Assembly assembly, string resourceName)
        {
            var applicationName = assembly.GetName().Name;
            // A name starting with "." is prefixed with the assembly's simple name. For assembly
            // "MyLib", ".Images.logo.png" becomes "MyLib.Images.logo.png". The result is null when
            // no resource has that name.
            return assembly.GetManifestResourceStream(resourceName.StartsWith(".") ? applicationName + resourceName : resourceName);
        }

        /// <summary>
        /// Loads Bitmap from embedded resource stream from current assembly executing calling method.
        /// </summary>
        /// <param name="resourceName">Resource name.</param>
        /// <returns>Bitmap decoded from resource stream.</returns>
        // Inlining is disabled to make sure GetCallingAssembly()
        // always returns the caller's assembly.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static BitmapSource LoadEmbeddedBitmap(string resourceName)
        {
            return LoadEmbeddedBitmap(Assembly.GetCallingAssembly(), resourceName);
        }
        /// <summary>
        /// Loads Bitmap from embedded resource stream from specified assembly.
        /// </summary>
        /// <param name="assembly">Assembly from which resource is loaded.</param>
        /// <param name="resourceName">Resource name.</param>
        /// <returns>Bitmap decoded from resource stream.</returns>
        public static BitmapSource LoadEmbeddedBitmap(Assembly assembly, string resourceName)
        {
            var image = new BitmapImage();
            using (var stream = assembly.GetManifestResourceStream(resourceName))
            {
                image.BeginInit();
                image.StreamSource = stream;
                // OnLoad decodes the image inside EndInit, while the stream is still open. Without
                // it, decoding would be deferred until after the using block has closed the
                // stream.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.EndInit();
            }
            return image;
        }

        /// <summary>
        /// Calculates the first available number, traversing number sequence and searching for 
        /// the first number that does not belong to numbers collection.
        /// Number type is generic.
        /// </summary>
        /// <param name="numbers">Collection of numbers to be checked for availablity.</param>
        /// <param name="startingNumber">Number where number availability check should start.</param>
        /// <param name="getNextNumber">Function that calculates next availability number to check.</param>
        /// <param name="comparer">Numbers comparer.</param>
        /// <returns>First available number.</returns>
        static T GetFirstAvailableNumber<T>(IEnumerable<T> numbers, T startingNumber, Func<T, T> getNextNumber, IComparer<T> comparer = null)
        {
            // dynamic lets == and > work on the generic T at run time. T must support those
            // operators, or the comparison throws at run time.
            dynamic result = startingNumber;
            var sortedNumbers = numbers.ToArray();
            // A null comparer uses the default ordering. Values below startingNumber are skipped,
            // and duplicates of a value already passed are ignored. Example: {1, 2, 4} from 1
            // gives 3.
            Array.Sort(sortedNumbers, comparer);
            foreach (dynamic number in sortedNumbers)
            {
                if (number == result)
                {
                    result = getNextNumber(result);
                }
                else if (number > result)
                {
                    return result;
                }
            }
            return result;
        }
        /// <summary>
        /// Calculates the first available number, traversing number sequence and searching for 
        /// the first number that does not belong to numbers collection.
        /// </summary>
        /// <param name="numbers">Collection of numbers to be checked for availablity.</param>
        /// <param name="startingNumber">Number where number availability check should start.</param>
        /// <param name="getNextNumber">Function that calculates next availability number to check.</param>
        /// <param name="comparer">Numbers comparer.</param>
        /// <returns>First available number.</returns>
        public static UInt32 GetFirstAvailableNumber(IEnumerable<UInt32> numbers, UInt32 startingNumber, Func<UInt32, UInt32> getNextNumber = null, IComparer<UInt32> comparer = null)
        {
            // The default step adds 1. In an unchecked context, UInt32.MaxValue + 1 wraps to 0.
            return GetFirstAvailableNumber<UInt32>(numbers, startingNumber, (number) => { return getNextNumber != null ? getNextNumber(number) : number + 1; }, comparer);
        }
    }
}
