using Caliburn.Micro;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.WebService.Json.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ZallaLor.Client.UserControls.Interfaces
{
    /// <summary>
    /// Screen that collects documents and uploads them.
    /// </summary>
    public interface IUploadDocumentsScreen : IScreen
    {
        /// <summary>
        /// Each overload pairs a document with a different kind of metadata: an upload request,
        /// connector fields with a folder, or file system information.
        /// </summary>
        void AddDocument(Document document, JsonMetadataUploadRequest metadata);
        void AddDocument(Document document, Dictionary<string, string> connectorMetadata, string folder);
        void AddDocument(Document document, FileSystemInfo FileSystemInfo);

        /// <summary>
        /// Documents are removed by file name, so names should be unique within the screen.
        /// </summary>
        void RemoveDocument(string fileName);
        void Clear();

        Task StartUploadAsync();
        /// <summary>
        /// isOnlyDoc defaults to true when not given.
        /// </summary>
        Task StartUploadAsync(QualetoTemplateBase qualetoTemplate, IOutputSettings outputSettings, DocumentManager documentManager, List<Document> documents, bool isOnlyDoc = true);

        void GenerateFileNames();

        /// <summary>Shows the overall result once no upload is queued or running.</summary>
        void UploadFinished();

        /// <summary>Lists the files for upload.</summary>
        void LoadDocuments(string[] paths);

        /// <summary>Ends when the screen is closed (at once when it is not shown).</summary>
        Task WaitForCloseAsync();
    }
}
