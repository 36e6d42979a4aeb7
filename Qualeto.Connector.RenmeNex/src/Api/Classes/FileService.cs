/*
 * Uploads a local file as a document into a repository folder path. If no document of that name
 * exists there it creates one, and otherwise it replaces or merges the existing content.
 * UploadOrUpdateFile picks the name, and DoUploadOrUpdateFile resolves the folder path to an id
 * through FolderService and looks the document up. New documents are first created as empty nodes
 * by UploadFile and then filled by UpdateFile, which writes metadata through MetadataService and
 * PUTs the content with the connection's bearer ticket. For Append or Prepend, AppendToPdf
 * downloads the current content, locks the node, merges the two files with the bundled qpdf.exe
 * and unlocks the node; the merged temp file is deleted after the upload.
 */
using Qualeto.Connector.RenmeNex.Api.Classes.Exceptions;
using Qualeto.Connector.RenmeNex.Api.Classes.Models;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Qualeto.Connector.RenmeNex.Api.Resources;
using Qualeto.Connector.RenmeNex.Helpers;
using Qualeto.Connector.RenmeNex.Properties;
using NLog;
using Polly;
using Polly.Retry;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Qualeto.Connector.RenmeNex.Api.Classes
{
    public class FileService : BaseNodeFunctions
    {
        /// <summary>
        /// Rebuilt at the start of every UpdateFile call before it is used, so it holds no settings
        /// from one upload to the next.
        /// </summary>
        private AsyncRetryPolicy _retryPolicy;
        public FolderService FolderService { get; set; }
        public MetadataService MetadataService { get; set; }
        /// <summary>
        /// Creates its own FolderService and MetadataService on the same connection, each with a
        /// fresh ResponseParser.
        /// </summary>
        public FileService(IConnection connection) : base(connection, new ResponseParser())
        {
            FolderService = new FolderService(connection);
            MetadataService = new MetadataService(connection);
        }
        public FileService(IConnection connection, FolderService service, MetadataService metadataService, IResponseParser parser) : base(connection, parser)
        {
            FolderService = service;
            MetadataService = metadataService;
        }
        /// <summary>
        /// The stored name falls back to the file part of filePath, e.g. "C:\in\a.pdf" gives
        /// "a.pdf". The folders, contentType and fields arguments matter only when a document is
        /// created or its metadata is written.
        /// </summary>
        public async Task<NodeEntry> UploadOrUpdateFile(string filePath, string fileName, string parentFolder,
            string title, FileAction append, CancellationToken token, string[] folders = null, string contentType = null, Dictionary<string, string> fields = null)
        {
            CheckConnection();

            var name = !string.IsNullOrWhiteSpace(fileName) ? fileName : Path.GetFileName(filePath);

            var node =
                   await DoUploadOrUpdateFile(filePath, name, parentFolder, title, append, token, folders, contentType, fields);

            return node;
        }
        private async Task<NodeEntry> DoUploadOrUpdateFile(string filePath, string fileName, string parentFolder,
            string title, FileAction append, CancellationToken token, string[] folders = null, string contentType = null, Dictionary<string, string> fields = null)
        {
            CheckConnection();

            // With no parent folder given, the root folder's name becomes a one-segment path.
            // FindFolderId then looks up that folder's id.
            if (string.IsNullOrEmpty(parentFolder))
                parentFolder = (await FolderService.GetUserRootFolder(token)).NodeEntry.Name;

            // Backslashes are turned into slashes so "Sites\X\docs" and "Sites/X/docs" split the
            // same way, and RemoveEmptyEntries drops leading, trailing and doubled separators.
            var destination = parentFolder.Replace('\\', '/');

            var parentFolderId = await FolderService.FindFolderId(destination.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries), token);

            // With title "Report" and fileName "a.pdf" the name is "Report.pdf". With no title it
            // is "a", because the extension is dropped.
            var documentName = !string.IsNullOrWhiteSpace(title)
                ? title + Path.GetExtension(fileName)
                : Path.GetFileNameWithoutExtension(fileName);

            var nodeId = string.Empty;

            // An empty id means a path segment was not found, so no document lookup is made and
            // the document is treated as new.
            if (parentFolderId != string.Empty)
                nodeId = await FindId(documentName, NodeType.Document, token, parentFolderId);

            // A new document is created when no document of that name exists: in the folders
            // that folders names when it is supplied, else in the resolved folder. Otherwise the
            // node nodeId refers to is updated.
            if (string.IsNullOrEmpty(nodeId))
                return await UploadFile(filePath, folders != null ? destination : parentFolderId, documentName, token, true, folders, contentType, fields);

            // An existing document is changed according to append, such as overwrite, merge or
            // abort.
            var updatedNode = await UpdateFile(filePath, nodeId, documentName, append, false, token, fields);

            return updatedNode;
        }

        /// <summary>
        /// Creates the document node with its metadata fields set, then uploads the content with
        /// Overwrite. The fields are not passed on to UpdateFile because the node was created with
        /// them.
        /// </summary>
        private async Task<NodeEntry> UploadFile(string filePath, string parentFolderId, string title,
            CancellationToken token, bool majorVersion = true, string[] folders = null, string contentType = null, Dictionary<string, string> fields = null)
        {
            if (string.IsNullOrEmpty(parentFolderId))
                throw new RenmeNexException(Properties.Resources.PARENT_FOLDER_NULL_ERR);

            if (folders != null)
            {
                var namedFolder = await FolderService.CreateFolders(folders, token);

                parentFolderId = namedFolder.Id;
            }

            // When no content type is given, the node type is cm:content.
            var body = new UploadFile { Name = title, Title = title, NodeType = contentType ?? "cm:content", Properties = fields };

            var node = await HttpTransact<CreatedNodeWrapper>(AlfrescoResources.GetFoldersResource(parentFolderId), Method.POST, token, body);

            var updatedNode = await UpdateFile(filePath, node.CreatedNode.Id, node.CreatedNode.Name, FileAction.Overwrite, majorVersion, token);

            return updatedNode;
        }
        private async Task<NodeEntry> UpdateFile(string filePath, string nodeId, string nodeName,
            FileAction fileAction, bool majorVersion, CancellationToken token, Dictionary<string, string> fields = null)
        {
            var deleteTempFile = false;

            var fileToUpload = filePath;

            var httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Connection.RequestWrapper.Ticket);

            // Reads the node before anything is changed. Its entry is the value the method
            // returns, so it shows the state from before the upload.
            var node =
                 await HttpTransact<NodeEntryWrapper<NodeEntry>>(AlfrescoResources.GetFileResource(nodeId), Method.GET, token);

            // A locked node is rejected before any metadata or content is written.
            if (node.NodeEntry.IsLocked)
                throw new RenmeNexException(Properties.Resources.UploadFailedFileIsLocked);

            // Overwrite uploads filePath unchanged. Append and Prepend upload a merged copy, and
            // Abort refuses because the document already exists.
            switch (fileAction)
            {
                case FileAction.Append:
                case FileAction.Prepend:
                    fileToUpload = await AppendToPdf(filePath, nodeId, fileAction, token);
                    deleteTempFile = true;
                    break;
                case FileAction.Abort:
                    throw new RenmeNexException(Properties.Resources.UploadFailed_FileAlreadyExists);
            }

            // Retries only RenmeNexApiException, up to 5 more attempts at a fixed 5 s wait. That
            // is at most 6 tries and about 25 s of waiting.
            _retryPolicy = Policy.Handle<RenmeNexApiException>().WaitAndRetryAsync(5, r => TimeSpan.FromSeconds(5), ((e, t, c) => { }));

            // Metadata is written before the content. Each of the two calls may be retried on its
            // own.
            if (fields != null)
                await _retryPolicy.ExecuteAsync(async () => await MetadataService.UpdateNodeMetadata(nodeId, nodeName, fields, token));

            // FileShare.Read lets other readers open the local file while it is being uploaded.
            using (var stream = new FileStream(fileToUpload, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (HttpContent fileContent = new StreamContent(stream))
                {
                    var uploadUrl = Connection.BaseAddress + AlfrescoResources.GetFileUploadResource(nodeId, true);

                    var responseMessage = await _retryPolicy.ExecuteAsync(async () => await httpClient.PutAsync(uploadUrl, fileContent, token));

                    // A non-success status becomes a RenmeNexException whose message GetError
                    // builds from the response body.
                    if (!responseMessage.IsSuccessStatusCode)
                        throw new RenmeNexException(GetError(await responseMessage.Content.ReadAsStringAsync(), Properties.Resources.UpdateFile));
                }
            }

            // Only the merged temp file from AppendToPdf is removed; the caller's own file is
            // kept.
            if (deleteTempFile)
            {
                DeleteFile(fileToUpload);
            }

            return node.NodeEntry;
        }

        /// <summary>
        /// Downloads a node's content into a new temp file and returns its path, so the caller must
        /// delete the file. A null id returns null without any request.
        /// </summary>
        public async Task<string> GetFileFromRepositoryAsync(string nodeId)
        {
            CheckConnection();

            if (nodeId == null)
                return null;

            var httpClient = new HttpClient();

            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", Connection.RequestWrapper.Ticket);

            var url = Connection.BaseAddress + AlfrescoResources.GetFileContentResource(nodeId);

            var response = await httpClient.GetAsync(url);

            var bytes = await response.Content.ReadAsByteArrayAsync();

            // GetTempFileName has already created an empty file, and FileMode.Create overwrites
            // it.
            string tempFile = Path.GetTempFileName();

            using (var fs = new FileStream(tempFile, FileMode.Create))
            {
                await fs.WriteAsync(bytes, 0, bytes.Length);
                fs.Flush();
            }

            return tempFile;
        }

        private async Task LockFileAsync(string nodeId, CancellationToken token)
        {
            CheckConnection();

            var parameters = new { timeToExpire = 30, type = "ALLOW_OWNER_CHANGES", lifetime = "PERSISTENT" };

            await HttpTransact<NodeEntry>(AlfrescoResources.LockResource(nodeId), Method.POST, token, parameters);
        }

        private async Task UnlockFileAsync(string nodeId, CancellationToken token)
        {
            CheckConnection();

            await HttpTransact<NodeEntry>(AlfrescoResources.UnlockResource(nodeId), Method.POST, token);
        }

        /// <summary>
        /// Runs qpdf to join two PDFs into a new temp file and returns that file's path. For Append
        /// with inFile old.pdf and addFile new.pdf, the arguments are "old.pdf" --pages . "new.pdf"
        /// -- "tmp", so old pages come first; Prepend swaps the two files so new pages come first.
        /// </summary>
        private static string DoAppend(string inFile, string addFile, FileAction appendAction)
        {
            string tempFile = Path.GetTempFileName();

            // qpdf.exe is expected in a Binaries folder beside the calling assembly.
            var location = Path.GetDirectoryName(Assembly.GetCallingAssembly().Location);

            var qpdfPath = Path.Combine(location, "Binaries", "qpdf.exe");

            var processInfo = new ProcessStartInfo(qpdfPath)
            {
                Arguments = (appendAction == FileAction.Append
                ? "\"" + inFile + "\" --pages . \"" + addFile + "\" -- \"" + tempFile + "\" --newline-before-endstream"
                : "\"" + addFile + "\" --pages . \"" + inFile + "\" -- \"" + tempFile + "\" --newline-before-endstream"),
                CreateNoWindow = true,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };

            var errorData = new StringBuilder();

            var process = new Process { StartInfo = processInfo };

            using (process)
            {
                process.ErrorDataReceived += (sender, e) =>
                {
                    if (!string.IsNullOrWhiteSpace(e.Data))
                    {
                        errorData.AppendLine(e.Data);
                    }
                };

                process.Start();
                // Standard error is read asynchronously while WaitForExit blocks, and the handler
                // collects each non-blank line.
                process.BeginErrorReadLine();
                process.WaitForExit();
            }

            // Any text written to standard error is treated as a failure and becomes the exception
            // message.
            if (errorData.Length != 0)
                throw new RenmeNexException(errorData.ToString());

            return tempFile;
        }

        /// <summary>
        /// Merges document with the stored content of node id. The extension check is
        /// case-sensitive, so "A.PDF" is rejected.
        /// </summary>
        private async Task<string> AppendToPdf(string document, string id, FileAction appendAction, CancellationToken token)
        {
            if (!document.EndsWith(".pdf"))
                throw new Exception("Append/Prepend only applies for PDF format ! , process will be canceled");

            // The current content is downloaded before the node is locked.
            var tempFile = await GetFileFromRepositoryAsync(id);

            await LockFileAsync(id, token);

            try
            {
                return DoAppend(tempFile, document, appendAction);
            }
            finally
            {
                // Runs whether the merge succeeds or throws, so the downloaded copy is removed and
                // the node is unlocked in both cases.
                DeleteFile(tempFile);

                await UnlockFileAsync(id, token);
            }
        }
        /// <summary>
        /// Does nothing for a missing file and ignores any error from the delete.
        /// </summary>
        private void DeleteFile(string fileName)
        {
            if (!File.Exists(fileName))
                return;

            try
            {
                File.Delete(fileName);
            }
            catch
            {
            }
        }
    }
}
