/*
 * Creates destination file streams for a document, choosing the name according to a
 * FileExistsAction. With SaveWithIndex or no action, existing matching files are listed and
 * sorted. Candidates from GetUniqueFilePair are then skipped until one is free, and a stream is
 * opened for it. When opening hits a transient IO error, a later round is tried. Other actions use
 * one fixed name; Abort drops the target when that file already exists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ZallaLor.Client.Settings.Enums;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Only ex.Message is passed to the base, so the wrapped exception is not kept as
    /// InnerException.
    /// </summary>
    public class CreateUniqueFileStreamException : Exception
    {
        public CreateUniqueFileStreamException(Exception ex) : 
            base(ex.Message)
        {
        }
    }

    public static partial class UniqueFilenameBuilder
    {
        /// <summary>
        /// Returns true when textAddend at round 0 gives back something other than the input name.
        /// </summary>
        public static bool UniqueSuffixFound(string filename)
        {
            return textAddend(filename, 0) != filename;
        }

        /// <summary>
        /// A null action is treated as SaveWithIndex. In that case the returned NamePair is left at
        /// default, and it is filled only on the overwrite or abort path. The directory is created
        /// first on both paths.
        /// </summary>
        public static (StreamPair, NamePair) CreateDestinationFileStreams(string path, string filenameSuffixPattern, NamePair fileExtensions, FileExistsAction? fileExistsAction)
        {
            (StreamPair, NamePair) result;
            Directory.CreateDirectory(path);
            if (fileExistsAction == null || fileExistsAction == FileExistsAction.SaveWithIndex)
            {
                result.Item1 = CreateUniqueDestinationFileStreams(path: path, filenameSuffixPattern: filenameSuffixPattern, fileExtensions: fileExtensions);
                result.Item2 = default;
            }
            else 
            {
                result = CreateTheDestinationFileStreams(path: path, filenameSuffixPattern: filenameSuffixPattern, fileExtensions: fileExtensions, fileExistsAction: fileExistsAction.Value);
            }
            return result;
        }

        /// <summary>
        ///  Create unique destination file streams.
        /// </summary>
        /// <param name="path">Destination directory</param>
        /// <param name="filenameSuffixPattern">The filename base</param>
        /// <param name="fileExtensions">Destination filename extension</param>
        /// <returns>Stream pair containing the output doc file.</returns>
        private static StreamPair CreateUniqueDestinationFileStreams(string path, string filenameSuffixPattern, NamePair fileExtensions)
        {
            // For example, pattern "scan" with extension ".pdf" gives the mask "scan*.pdf".
            var orderedFileList = GetOrderedFileList(path, $"{filenameSuffixPattern}*{fileExtensions.Doc}");
            (NamePair filenames, uint uniqueId) = GetUniqueFilePair(filenameSuffixPattern: filenameSuffixPattern, fileExtensions: fileExtensions, startRound: 0, getAvailableFiles: fileNames =>
            {
                // A return of null tells GetUniqueFilePair to try another round. A candidate found
                // among the existing names gets its Doc set from renameFile before null is
                // returned.
                int index = -1;

                if (fileNames.Doc != null)
                {
                    // BinarySearch needs the list to be sorted with this same comparer, which
                    // GetOrderedFileList does. The cast relies on that method returning a List.
                    index = ((List<string>)orderedFileList).BinarySearch(0, orderedFileList.Count, fileNames.Doc, StringComparer.CurrentCultureIgnoreCase);
                }

                if (index >= 0)
                {
                    fileNames.Doc = renameFile(Path.Combine(path, $"{filenameSuffixPattern}{fileExtensions.Doc}"));
                    return null;
                }
                return fileNames;
            });
            // The accepted round is passed on as the starting round for opening the stream.
            return CreateUniqueFileStreamPair(path, Path.GetFileNameWithoutExtension(filenames.Doc), fileExtensions, uniqueId);
        }

        /// <summary>
        /// Returns a base name without directory or extension. If C:\out\scan.pdf and "scan
        /// (1).pdf" exist, the result is "scan (2)". If the file does not exist, it is "scan".
        /// </summary>
        private static string renameFile(string fullPath)
        {
            int counter = 1;
            string basePath = Path.GetFileNameWithoutExtension(fullPath);
            string fe = Path.GetExtension(fullPath);
            string dir = Path.GetDirectoryName(fullPath);
            string path2 = fullPath;
            string result = basePath;
            while (File.Exists(path2))
            {
                result = $"{basePath} ({counter++})";
                path2 = Path.Combine(dir, $"{result}{fe}");
            }
            return result;
        }

        private static (StreamPair, NamePair) CreateTheDestinationFileStreams(string path, string filenameSuffixPattern, NamePair fileExtensions, FileExistsAction fileExistsAction)
        {
            var name = NamePair.CreateBaseName(filenameSuffixPattern);
            var filenames = new NamePair()
            {
                Doc = fileExtensions.Doc != null ? Path.Combine(path, $"{name}{fileExtensions.Doc}") : null,
            };
            // orgFilenames holds the existing path only when that file is already there. With
            // Abort, the target Doc becomes null in that case.
            var orgFilenames = new NamePair() { Doc = File.Exists(filenames.Doc) ? filenames.Doc : null };
            if (fileExistsAction == FileExistsAction.Abort)
            {
                filenames.Doc = orgFilenames.Doc == null ? filenames.Doc : null;
            }
            // The second item is set only when the file already existed, so callers can tell an
            // overwrite or abort case apart.
            return (StreamPair.CreateDestinationFileStreamPair(filenames, fileExistsAction), orgFilenames);
        }

        private static StreamPair CreateUniqueFileStreamPair(string path, string filenameSuffixPattern, NamePair fileExtensions, uint round)
        {
            // The Random supplies the jittered wait before a retry.
            var rnd = new Random();

            StreamPair createFileStreams(NamePair filenamePair)
            {
                try
                {
                    var filenames = new NamePair()
                    {
                        Doc = filenamePair.Doc != null ? Path.Combine(path, filenamePair.Doc) : null,
                    };
                    return StreamPair.CreateDestinationFileStreamPair(filenames, null);
                }
                catch (IOException ex)
                {
                    // A plain IOException, or a path, directory or drive error that a new name
                    // cannot clear, fails at once. Other derived IOExceptions wait 55 to 104 ms
                    // and return null, so the next round tries a new name.
                    if (ex.GetType() == typeof(IOException) || ex is PathTooLongException || ex is DirectoryNotFoundException || ex is DriveNotFoundException)
                    {
                        throw new CreateUniqueFileStreamException(ex);
                    }
                    else
                    {
                        Thread.Sleep(rnd.Next(55, 105));
                        return null; // return null here to retry with new target filename
                    }
                }
                catch (Exception ex)
                {
                    // Any non-IO failure, such as an access error, stops the search at once.
                    throw new CreateUniqueFileStreamException(ex);
                }
            }

            (StreamPair filePair, uint uniqueId) = GetUniqueFilePair(filenameSuffixPattern: filenameSuffixPattern, fileExtensions: fileExtensions, startRound: round, getAvailableFiles: createFileStreams);
            return filePair;
        }

        private static IList<string> GetOrderedFileList(string path, string mask)
        {
            // The list holds file names only, matched with Directory.GetFiles wildcard rules.
            var orderedList = Directory.GetFiles(path, mask).Select(Path.GetFileName).ToList();
            orderedList.AddRange(Directory.GetFiles(path, mask).Select(Path.GetFileName));

            // Sorting is required for the BinarySearch in CreateUniqueDestinationFileStreams.
            orderedList.Sort(StringComparer.CurrentCultureIgnoreCase);
            return orderedList;
        }

        /// <summary>
        /// Loops until the callback returns non-null, advancing the round each time. Each candidate
        /// is built from textAddend over the current pattern and round.
        /// </summary>
        private static (T, uint) GetUniqueFilePair<T>(string filenameSuffixPattern, NamePair fileExtensions, uint startRound, Func<NamePair, T> getAvailableFiles)
        {
            var workingRound = startRound;
            T fileStreamPair;

            do
            {
                var suffix = textAddend(filenameSuffixPattern, workingRound++);
                var baseName = NamePair.CreateBaseName(suffix);
                var filenames = new NamePair()
                {
                    Doc = fileExtensions.Doc != null ? $"{baseName}{fileExtensions.Doc}" : null,
                };
                fileStreamPair = getAvailableFiles.Invoke(filenames);
                // The next round builds on this candidate's Doc name rather than on the original
                // pattern.
                filenameSuffixPattern = filenames.Doc;
            } while (fileStreamPair == null); // if filename not available increment filename and try again

            // This is the round of the accepted candidate. For example, startRound 0 accepted on
            // the first try gives 0.
            uint uniqueId = workingRound - 1;
            return (fileStreamPair, uniqueId);
        }
    }
}
