using System.Collections.Generic;
using System.Threading.Tasks;
using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.Networking.Interfaces
{
    /// <summary>
    /// Client of the product server's JSON web service
    /// </summary>
    public interface IWebService
    {
        event UserLoggedInEventHandler UserLoggedIn;
        event UserLoggedOutEventHandler UserLoggedOut;
        event GetLoginDetailsEventHandler GetLoginDetails;
        event ClientConnectedEventHandler ClientConnected;
        event WebServiceErrorEventHandler WebServiceError;
        event StatusUpdateEventHandler StatusUpdate;

        string Uri { get; }
        string Username { get; }
        bool IsPro { get; }

        /// <summary>
        /// True once the server's information was fetched on connecting.
        /// </summary>
        bool IsFormConnected { get; }
        JsonServerInformationResponse ServerInformation { get; }

        /// <summary>
        /// The folder the last browse listed; null before any.
        /// </summary>
        JsonBrowseResponse CurrentFolder { get; }

        /// <summary>
        /// The connection to the server, closed on exit.
        /// </summary>
        IWebSocket WebSocket { get; }

        Task CheckWebServiceIsRunning(bool isFailedLogin = false);
        void LogOut();
        Task<GetJsonTemplateInfosResponse> GetTemplateInfosAsync();
        Task<GetJsonTemplateResponse> GetTemplateAsync(string guid);
        Task<JsonPicklistItemsResponse> GetPicklistItemsAsync(string templateGuid, string picklistGuid, IDictionary<string, string> answers);
        Task<JsonBrowseResponse> BrowseAsync(string path, IDictionary<string, string> answers);
        Task<JsonBrowseResponse> BrowsePicklistAsync(string templateGuid, string picklistGuid, string path, IDictionary<string, string> answers);
        Task<JsonMetadataUploadResponse> UploadAsync(string fileName, JsonMetadataUploadRequest metadata, UploadProgressDelegate progressCallback);
    }
}
