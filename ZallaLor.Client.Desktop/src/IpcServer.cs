/*
 * Receives file and folder names from other processes through the named pipe and adds them to the
 * file repository. ListenForConnection keeps creating pipe instances and hands each connected one
 * to ReadPipe on the thread pool. ReadPipe decodes the message in IpcClient's format, queues an
 * IpcFile and signals the event. ProcessFiles, started by the constructor, wakes on that event and
 * drains the queue in arrival order through SendDocuments. SendDocuments expands folders and, for
 * ExternalMemory files, applies the input settings' exclusions. Both loops check the token that
 * Cancel sets.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.Desktop
{
    public class IpcServer
    {
        private readonly Task _task;

        /// <summary>
        /// Several Set calls before a wait collapse into one wakeup, which is why ProcessFiles
        /// empties the whole queue each time it wakes.
        /// </summary>
        private readonly AutoResetEvent _event;

        private readonly ConcurrentQueue<IpcFile> _files;

        private readonly CancellationTokenSource _cancellationTokenSource;

        private readonly IFileRepository _fileRepository;

        private readonly IInputSettings _inputSettings;

        public IpcServer(IFileRepository fileRepository, IInputSettings inputSettings)
        {
            _event = new AutoResetEvent(false);
            _files = new ConcurrentQueue<IpcFile>();
            _cancellationTokenSource = new CancellationTokenSource();
            _fileRepository = fileRepository;
            _inputSettings = inputSettings;

            // Processing starts as soon as the server is constructed, before ListenForConnection
            // is called.
            _task = Task.Run(() => ProcessFiles());
        }

        public void Cancel()
        {
            _cancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// async void: callers cannot await it; it returns at the first await while the loop
        /// continues on continuations.
        /// </summary>
        public async void ListenForConnection()
        {
            PipeSecurity pipeSecurity;

            // A throwaway instance of the same name, created only to obtain default pipe security;
            // it is disposed before the loop creates its own instances.
            using (var securityPipe = new NamedPipeServerStream(ShellConstants.PipeName, PipeDirection.InOut, 1, PipeTransmissionMode.Message, PipeOptions.None, 1024, 1024))
            {
                pipeSecurity = securityPipe.GetAccessControl();
            }

            //Allow machine account full access.
            var allMachinesIdentity = new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null);
            var systemAcl = new PipeAccessRule(allMachinesIdentity, PipeAccessRights.FullControl, System.Security.AccessControl.AccessControlType.Allow);
            pipeSecurity.AddAccessRule(systemAcl);

            //Allow the current user read and write access to the pipe.
            SecurityIdentifier currentUserIdentity;

            // Only the SID is kept beyond the using block that disposes the identity.
            using (var currentIdentity = WindowsIdentity.GetCurrent())
            {
                currentUserIdentity = currentIdentity.User;
            }

            var currentUserAcl = new PipeAccessRule(currentUserIdentity, PipeAccessRights.ReadWrite, System.Security.AccessControl.AccessControlType.Allow);
            pipeSecurity.AddAccessRule(currentUserAcl);

            while (!_cancellationTokenSource.IsCancellationRequested)
            {
                try
                {
                    // A fresh instance per pass: once a client connects, the loop immediately
                    // creates the next, so several clients can be served at once, as many as the
                    // system permits.
                    var pipeServer = new NamedPipeServerStream(ShellConstants.PipeName, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Message, PipeOptions.Asynchronous, 1024, 1024, pipeSecurity);

                    // Cancellation makes this throw OperationCanceledException; the empty catch
                    // swallows it and the while condition ends the loop. Other errors are
                    // swallowed too, and the loop tries again.
                    await pipeServer.WaitForConnectionAsync(_cancellationTokenSource.Token);

                    // Not awaited: reading runs on the thread pool while this loop waits for the
                    // next client.
                    Task.Run(() => ReadPipe(pipeServer));
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Reads one message until a read returns 0 bytes or IsMessageComplete is true. The buffer
        /// starts at 1024 bytes and grows by 1024 whenever fewer than 1024 remain free: a first
        /// read of 300 bytes leaves 724 free, so it grows to 2048. offset counts the bytes
        /// received.
        /// </summary>
        private void ReadPipe(PipeStream pipeServer)
        {
            var buffer = new byte[1024];

            var offset = 0;

            var isMessageComplete = false;

            try
            {
                int readLength;

                do
                {
                    readLength = pipeServer.Read(buffer, offset, buffer.Length - offset);

                    if (readLength > 0)
                    {
                        offset += readLength;

                        if (buffer.Length - offset < 1024)
                        {
                            Array.Resize(ref buffer, buffer.Length + 1024);
                        }

                        isMessageComplete = pipeServer.IsMessageComplete;
                    }
                } while (readLength > 0 && !isMessageComplete);
            }
            finally
            {
                // Closed in finally so the pipe is released even if a read throws; the decoding
                // below uses only the buffer.
                pipeServer?.Close();
            }

            // A nonzero first byte means ExternalMemory and a nonzero second byte means read
            // metadata; bytes from 2 up to offset are the UTF-8 name.
            var scan = buffer[0] > 0;

            var readMetadata = buffer[1] > 0;

            var fileName = Encoding.UTF8.GetString(buffer, 2, offset - 2).ToString();

            // A message carrying only the two flag bytes yields an empty name and is dropped
            // without signalling.
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // Enqueue comes before Set so the woken loop finds the item.
            _files.Enqueue(new IpcFile(fileName, readMetadata, scan ? FileSource.ExternalMemory : FileSource.File));

            _event.Set();
        }

        /// <summary>
        /// An exception from HandleMessage is swallowed; files still queued then wait for the next
        /// signal.
        /// </summary>
        private void ProcessFiles()
        {
            while (!_cancellationTokenSource.Token.IsCancellationRequested)
            {
                try
                {
                    _event.WaitOne();

                    while (!_cancellationTokenSource.Token.IsCancellationRequested && _files.TryDequeue(out var file))
                    {
                        HandleMessage(file);
                    }
                }
                catch
                {
                }
            }
        }

        private void HandleMessage(IpcFile file)
        {
            SendDocuments(_fileRepository, file.FileName, file.ReadMetadata, file.Source, _inputSettings);
        }

        /// <summary>
        /// A path that is neither an existing folder nor an existing file is ignored. A file goes
        /// through AddFileToRepository. For a folder, only its top-level files are added, one by
        /// one; subfolders are not walked.
        /// </summary>
        public static void SendDocuments(IFileRepository fileRepository, string pathOrFileName, bool readMetadata, FileSource source, IInputSettings inputSettings)
        {
            if (!Directory.Exists(pathOrFileName) && !File.Exists(pathOrFileName))
            {
                return;
            }

            if (AddFile(fileRepository, pathOrFileName, source, inputSettings))
            {
                return;
            }

            string metadataFilename = null;

            if (readMetadata)
            {
                // The metadata name is the folder's last segment plus ".json": for C:\scans\batch7
                // it is batch7.json. With a trailing backslash the segment is empty, and no
                // metadata file is sought.
                metadataFilename = pathOrFileName.Substring(pathOrFileName.LastIndexOf("\\", StringComparison.Ordinal) + 1);

                if (!string.IsNullOrEmpty(metadataFilename))
                {
                    metadataFilename = metadataFilename + ".json";
                }
            }

            var files = Directory.GetFiles(pathOrFileName);

            for (int i = 0; i < files.Length; i = i + 1)
            {
                var file = files[i];

                // Matched by file name only and ignoring case, so Batch7.JSON also matches.
                if (!string.IsNullOrEmpty(metadataFilename) && string.Compare(metadataFilename, Path.GetFileName(file), StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // The metadata file is added with false as the third argument, flagged, and
                    // kept out of the exclusion rules.
                    fileRepository.Add(file, source, false).SetIsMetadataFile(true);

                    continue;
                }

                AddFileToRepository(fileRepository, file, source, inputSettings);
            }
        }

        /// <summary>
        /// Returns true when the path is a file and was added, or false for a folder, which the
        /// caller then expands.
        /// </summary>
        private static bool AddFile(IFileRepository fileRepository, string pathOrFileName, FileSource source, IInputSettings inputSettings)
        {
            if ((File.GetAttributes(pathOrFileName) & FileAttributes.Directory) == FileAttributes.Directory)
            {
                return false;
            }

            AddFileToRepository(fileRepository, pathOrFileName, source, inputSettings);

            return true;
        }

        private static void AddFileToRepository(IFileRepository fileRepository, string fileName, FileSource source, IInputSettings inputSettings)
        {
            // Files not from ExternalMemory, and any file when no settings exist, are added
            // without filtering.
            if (source != FileSource.ExternalMemory || inputSettings == null)
            {
                fileRepository.Add(fileName, source, true);

                return;
            }

            var filePath = Path.GetDirectoryName(fileName);

            // The directory is compared as GetDirectoryName returns it, e.g. E:\DCIM for
            // E:\DCIM\a.jpg. A file in an excluded directory is deleted, with delete errors
            // ignored, and never added.
            if (!string.IsNullOrWhiteSpace(filePath) && inputSettings.ExcludedDirectories != null && inputSettings.ExcludedDirectories.Contains(filePath))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception)
                {
                }

                return;
            }


            // GetExtension includes the dot, e.g. ".tmp". Files with an excluded extension are
            // skipped but, unlike those in excluded directories, left on disk.
            var ext = Path.GetExtension(fileName);

            if (!string.IsNullOrWhiteSpace(ext))
            {
                if (inputSettings.ExcludedExtensions != null && inputSettings.ExcludedExtensions.Contains(ext))
                {
                    return;
                }
            }

            fileRepository.Add(fileName, source, true);
        }

        /// <summary>
        /// Immutable record of one decoded request, carried from ReadPipe through the queue to
        /// HandleMessage.
        /// </summary>
        internal class IpcFile
        {
            private readonly FileSource source;

            private readonly bool readMetadata;

            private readonly string fileName;

            public FileSource Source => source;

            public bool ReadMetadata => readMetadata;

            public string FileName => fileName;

            public IpcFile(string fileName, bool readMetadata, FileSource source)
            {
                this.fileName = fileName;
                this.readMetadata = readMetadata;
                this.source = source;
            }
        }
    }
}
