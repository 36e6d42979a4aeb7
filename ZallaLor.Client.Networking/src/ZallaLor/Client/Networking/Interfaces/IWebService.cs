using System.Collections.Generic;
using System.Threading.Tasks;
using ZallaLor.Client.Settings;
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
        /// The session uploads are sent under.
        /// </summary>
        WebServiceSession Session { get; }

        /// <summary>
        /// Status uploaded documents are given; null or empty leaves the client's own.
        /// </summary>
        string DocumentStatus { get; set; }

        /// <summary>
        /// The template answers last tested with TestMetaData.
        /// </summary>
        IDictionary<string, string> TemplateQuestions { get; }

        /// <summary>
        /// True when the server reported this client's host as licensed on connecting.
        /// </summary>
        bool HasValidLicense();

        /// <summary>
        /// Drops the connection and the server's information (its settings changed) and connects again.
        /// </summary>
        Task ResetSettingsChanged(bool isFailedLogin);

        /// <summary>
        /// Connects (throws when the server can't be reached) and keeps the given template answers.
        /// </summary>
        Task<bool> TestMetaData(IEnumerable<IDictionary<string, string>> metadata);

        /// <summary>
        /// Connects and checks that the template's server template (its InstanceGUID, when it names one) exists there.
        /// </summary>
        Task TestTemplate(QualetoTemplateBase template);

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
