/*
 * Owns one Stream, Doc, either handed in or opened from a path. A copy's source is opened with
 * Open, Read and read sharing; a destination is opened with ReadWrite, no sharing and a mode
 * chosen from FileExistsAction. DeleteOnError marks a destination opened with FileMode.Create, so
 * a caller that fails mid-copy can call Dispose(true) to close the stream and delete that file.
 * Plain Dispose closes Doc, flushing a FileStream to disk first, and clears both flags, so
 * repeated calls do nothing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using NLog;
using ZallaLor.Client.Settings.Enums;
namespace ZallaLor.Client.UserControls.Helpers
{
    public class StreamPair : IDisposable
    {
        public struct FileAccessPair
        {
            public FileAccess Doc;

        }

        public Stream Doc { get; private set; }

        public bool DeleteOnError { get; private set; }

        public bool ConditionalDeleteOnClose
        {
            get => _deleteOnClose;
            set => _deleteOnClose = DeleteOnError && value;
        }

        private bool _deleteOnClose;

        public static StreamPair CreateSourceFileStreamPair(NamePair filenamePair)
        {
            return CreateSourceFileStreamPair(StreamOrNamePair.Create(filenamePair));
        }

        public static StreamPair CreateSourceFileStreamPair(StreamOrNamePair streamOrNamePair)
        {
            var accessPair = new FileAccessPair() { Doc = FileAccess.Read };
            return new StreamPair(streamOrNamePair, FileMode.Open, accessPair, FileShare.Read);
        }

        public static StreamPair CreateDestinationFileStreamPair(NamePair filenamePair, FileExistsAction? fileExistsAction)
        {
            var mode = GetFileMode(fileExistsAction);
            var accessPair = new FileAccessPair() { Doc = FileAccess.ReadWrite };
            return new StreamPair(StreamOrNamePair.Create(filenamePair), mode, accessPair, FileShare.None);
        }

        protected StreamPair(StreamOrNamePair streamOrNamePair, FileMode mode, FileAccessPair accessPair, FileShare share)
        {
            // Only OverWrite maps to FileMode.Create, so only that destination is deleted on
            // error; CreateNew and Open leave DeleteOnError false.
            DeleteOnError = mode == FileMode.Create;
            // Must follow the DeleteOnError assignment because the setter ANDs the value with it.
            ConditionalDeleteOnClose = mode != FileMode.Open;
            if (DeleteOnError)
            {
                // Lets other handles delete the file while this stream keeps it open.
                share |= FileShare.Delete;
            }

            try
            {
                // A null Doc in the pair leaves Doc null, and Dispose then skips it.
                Doc = streamOrNamePair.Doc != null ? GetStream(streamOrNamePair.Doc, mode, accessPair.Doc, share) : null;

                // Set through the backing field, bypassing the setter's AND, so after a successful
                // open Dispose flushes any FileStream to disk.
                _deleteOnClose = true;
            }
            catch
            {
                // When Doc was a Stream the cast gives null and TryDelete swallows the resulting
                // exception; the original error is rethrown either way.
                TryDelete(streamOrNamePair.Doc as string);
                throw;
            }
        }

        private Stream GetStream(object streamOrName, FileMode mode, FileAccess access, FileShare share)
        {
            if (streamOrName is Stream stream)
            {
                // A supplied stream is returned as is, so this object takes it over and disposes
                // it in Dispose.
                return stream;
            }
            else if (streamOrName is string name)
            {
                return File.Open(name, mode, access, share);
            }

            throw new InvalidOperationException("streamOrName: Only Stream or string type is supported, Actual Type: " + (streamOrName == null ? "null" : streamOrName.GetType().ToString()));
        }

        public void Dispose()
        {
            if (Doc != null)
            {
                if (ConditionalDeleteOnClose)
                {
                    if (Doc is FileStream docFileStream)
                    {
                        // Flush(true) pushes OS buffers to the disk before the handle closes.
                        docFileStream.Flush(true);
                    }
                }

                Doc.Dispose();
                Doc = null;
            }

            DeleteOnError = false;
            _deleteOnClose = false;
        }

        /// <summary>
        /// Disposes after a failed copy: a file created here (DeleteOnError) is removed again.
        /// </summary>
        public void Dispose(bool onError)
        {
            // The name and the delete decision are read first because Dispose clears Doc and
            // DeleteOnError.
            var name = (Doc as FileStream)?.Name;
            var delete = onError && DeleteOnError;
            Dispose();
            if (delete && name != null)
            {
                TryDelete(name);
            }
        }

        private static bool TryDelete(string filename)
        {
            try
            {
                File.Delete(filename);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Maps the action to a mode. OverWrite gives Create; SaveWithIndex, AutoGenerateFileName and null
        /// give CreateNew, which throws if the file already exists.
        /// </summary>
        public static FileMode GetFileMode(FileExistsAction? fileExistsAction)
        {
            if (fileExistsAction.HasValue)
            {
                switch (fileExistsAction.Value)
                {
                    case FileExistsAction.OverWrite:
                        return FileMode.Create;
                    case FileExistsAction.SaveWithIndex:
                    case FileExistsAction.AutoGenerateFileName:
                        return FileMode.CreateNew;
                    default:
                        throw new ArgumentOutOfRangeException("fileExistsAction", fileExistsAction, null);
                }
            }

            return FileMode.CreateNew;
        }
    }
}
