/*
 * Connects a desktop client to a REST server through ServiceStack JSON clients built from the
 * output settings. It first checks that the server answers, then signs in with the cloud sign-in
 * name or with credentials asked for through the GetLoginDetails event, and then reads the server
 * information and the licence flag. Once connected it lists templates, browses folders and
 * picklists, and uploads files. The Client property builds its JSON client lazily, and
 * UploadClient shares that client's cookie container so the authenticated session carries over to
 * uploads. TestMetaData and GetTemplateInfosAsync connect before their work, while BrowseAsync
 * relies on ServerInformation already being set by an earlier connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Common;
using ZallaLor.WebService.Json.Dto;
using SBCertValidator;
using SBX509;
using ServiceStack;
using ServiceStack.Text;
using Resources = ZallaLor.Client.Networking.Properties;
namespace ZallaLor.Client.Networking
{
    public class WebService : IWebService, IWebSocket
    {
        public const string RequiredHpnVersion = "9.0.1.0";
        public const string RequiredHpnVersionJsonBrowseRequest2 = "9.6.0.0";


        private readonly IOutputSettings _outputSettings;
        private readonly string _clientId;

        private readonly TElX509CertificateValidator _certificateValidator;

        private ServiceStack.JsonHttpClient _client;
        private ServiceStack.JsonHttpClient _uploadClient;
        /// <summary>
        /// Set by GetServerInformation only after the minimum version check passes, and cleared by
        /// ResetSettingsChanged; IsFormConnected and BrowseAsync read it.
        /// </summary>
        public JsonServerInformationResponse ServerInformation { get; private set; }
        public string Username { get; private set; }

        /// <summary>
        /// When true, CheckWebServiceIsRunning takes the user name from B2CHelpers and signs in
        /// with an empty password instead of raising GetLoginDetails.
        /// </summary>
        private static bool _enableQualetoCaptureSso;

        public bool IsPro => string.Compare(ServerInformation?.Edition, "Free Edition", StringComparison.InvariantCultureIgnoreCase) == 0;

        public bool IsFormConnected => ServerInformation != null;

        /// <summary>
        /// Filled from the licence query after each successful server information read, and false
        /// after a reset or when that query throws a WebServiceException.
        /// </summary>
        private bool _isLicensed;
        /// <summary>
        /// Local connect time as a 14-digit yyyyMMddHHmmss string, written on every ClientConnected
        /// and exposed through Session.
        /// </summary>
        private string _connectedAt;

        public string DocumentStatus { get; set; }

        /// <summary>
        /// TestMetaData merges answers in here; when a key repeats, the later dictionary's value
        /// overwrites the earlier one.
        /// </summary>
        public IDictionary<string, string> TemplateQuestions { get; } = new Dictionary<string, string>();

        /// <summary>
        /// The server's session id (its ss-id cookie), the cloud sign-in token, the user and when the client connected.
        /// </summary>
        public WebServiceSession Session => new WebServiceSession
        {
            SessionId = _client?.CookieContainer.GetCookies(new System.Uri(Uri))["ss-id"]?.Value,
            Token = B2CHelpers.Token,
            OperatorName = Username,
            TimeStamp = _connectedAt
        };

        public bool HasValidLicense() => _isLicensed;

        /// <summary>
        /// The service's own clients; Close drops the connections they hold open (the next call connects anew).
        /// </summary>
        public IWebSocket WebSocket => this;

        /// <summary>
        /// Nulling the fields matters because the Client and UploadClient getters rebuild a client
        /// only when the field is null or its base URI differs.
        /// </summary>
        void IWebSocket.Close()
        {
            _uploadClient?.Dispose();
            _uploadClient = null;
            _client?.Dispose();
            _client = null;
        }

        #region Events
        public event UserLoggedInEventHandler UserLoggedIn;
        public event UserLoggedOutEventHandler UserLoggedOut;
        public event GetLoginDetailsEventHandler GetLoginDetails;
        public event ClientConnectedEventHandler ClientConnected;
        public event WebServiceErrorEventHandler WebServiceError;
        public event StatusUpdateEventHandler StatusUpdate;
        #endregion

        public string Uri => (_outputSettings.SvUseSsl
            ? "https://"
            : "http://") + _outputSettings.SvServerAddress + ":" + _outputSettings.SvServerPort;

        public ServiceStack.JsonHttpClient Client
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_outputSettings.SvServerAddress))
                {
                    throw new WebServiceException(Resources.Resources.ServerNameNotSet);
                }

                // When _client is null the comparison is nonzero, so the first access builds the
                // client; later accesses rebuild it only when the settings produce a different
                // URI, ignoring case.
                if (string.Compare(_client?.BaseUri, Uri, StringComparison.InvariantCultureIgnoreCase) != 0)
                {
                    _client = new ServiceStack.JsonHttpClient(Uri);
                    _client.RequestFilter = httpReq =>
                    {
                        // Added per request through the filter; the value matches _clientId, which
                        // the upload client sends as a default header.
                        httpReq.Headers.Add("client-id", "UserConfiguration");
                    };

                    // SvTimeout is in seconds, so a setting of 30 gives a 30-second timeout; the
                    // upload client instead waits indefinitely.
                    _client.GetHttpClient().Timeout = TimeSpan.FromSeconds(_outputSettings.SvTimeout);
                }

                return _client;
            }
        }

        private HttpClient UploadClient
        {
            get
            {
                // Reading Client here may itself rebuild _client from changed settings, so the
                // upload client follows it; unlike Client, this comparison is case-sensitive.
                if (_uploadClient == null || _uploadClient.BaseUri != Client.BaseUri)
                {
                    // Sharing the cookie container sends the session cookie set during
                    // authentication along with uploads.
                    _uploadClient = new ServiceStack.JsonHttpClient(Client.BaseUri) {CookieContainer = Client.CookieContainer};
                    HttpClient client = _uploadClient.GetHttpClient();
                    // The header is added only when the client is built; adding it on every access
                    // would repeat it on the same HttpClient.
                    client.DefaultRequestHeaders.Add(@"client-id", _clientId);

                    // Per MSDN persist connections to HttpClient object for the whole app lifetime: https://msdn.microsoft.com/en-us/library/system.net.http.httpclient.aspx
                    // Same pattern applied to GlobalRequestFilter so do same here (adding client-id)
                    client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
                    return client;
                }

                return _uploadClient.GetHttpClient();
            }
        }

        public WebService(IOutputSettings outputSettings)
        {
            _certificateValidator = new TElX509CertificateValidator
            {
                CertificateExtensionsMandatory = false,
                NotYetActivePastValidity = false
            };


            Username = null;
            _outputSettings = outputSettings;
            _clientId = @"UserConfiguration";
            B2CHelpers.SetRedirectUrl("com.torlatix.UserConfiguration.WinForms.v4");
            // ServicePointManager is process-wide, so this callback sees every HTTPS connection in
            // the process, and each new WebService adds one more handler.
            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;

            B2CHelpers.StatusUpdate += B2CHelpersOnStatusUpdate;
        }


        private void B2CHelpersOnStatusUpdate(object sender, string message)
        {
            StatusUpdate?.Invoke(sender, message);
        }

        /// <summary>
        /// Runs in this order: no certificate passes, a host name mismatch fails before the chain
        /// is examined, and otherwise the third-party validator's verdict decides.
        /// </summary>
        private bool ValidateRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors policyErrors)
        {
            // HTTP/HTTPS without certificates passes the certificate validator as the certificate is null
            if (certificate == null)
            {
                return true;
            }

            if ((policyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            {
                return false;
            }

            var errorCode = 0;
            var validity = TSBCertificateValidity.cvInvalid;
            // The certificate is converted twice because the validator takes its own certificate
            // type; Validate fills validity and errorCode by reference.
            X509Certificate2 cert = new X509Certificate2(certificate);

            //Create a TElX509Certificate object from the certificate data
            TElX509Certificate secSubject = new TElX509Certificate();
            secSubject.FromX509Certificate2(cert);
            _certificateValidator.Validate(secSubject, ref validity, ref errorCode);
            if (validity != TSBCertificateValidity.cvOk)
            {
                return validity == TSBCertificateValidity.cvSelfSigned;
            }

            return true;
        }

        /// <summary>
        /// UserLoggedOut fires only if the logout post succeeds. Username is left unchanged, but
        /// the finally block always drops both clients so that the next call connects anew.
        /// </summary>
        public void LogOut()
        {
            try
            {
                Client.Post(new Authenticate {provider = @"logout"});
                OnUserLoggedOut(Username);
            }
            catch { }
            finally
            {
                _client = null;
                _uploadClient = null;
            }
        }

        private async Task GetServerInformation(string userName)
        {
            var jsonServerInformationRequest = new JsonServerInformationRequest
            {
                Version = AssemblyVersionInformation.Current.VersionString,
                UserName = userName,
            };

            var response = await Client.GetAsync<JsonServerInformationResponse>(jsonServerInformationRequest);
            var version = new Version(response.ServerVersion);
            var sdkVersion = new Version("3.0.0.0");

            if (version < sdkVersion)
            {
                throw new Exception(string.Format(Resources.Resources.WebServiceTooOld, version, "3.0.0.0"));
            }

            ServerInformation = response;
            _isLicensed = await IsClientLicensedAsync();
        }

        /// <summary>
        /// Licensing is asked for per machine by DNS host name; only WebServiceException maps to
        /// false, and any other exception reaches the caller.
        /// </summary>
        private async Task<bool> IsClientLicensedAsync()
        {
            try
            {
                var response = await Client.GetAsync<JsonVpdLicensedResponse>(new JsonVpdLicensedRequest { ClientHostName = Dns.GetHostName() });
                return response.IsLicensed;
            }
            catch (WebServiceException)
            {
                return false;
            }
        }

        /// <summary>
        /// Clearing the clients and cached state makes the next Client access read the changed
        /// settings; isFailedLogin is passed through to the login prompt.
        /// </summary>
        public async Task ResetSettingsChanged(bool isFailedLogin)
        {
            _client = null;
            _uploadClient = null;
            ServerInformation = null;
            _isLicensed = false;
            await CheckWebServiceIsRunning(isFailedLogin);
        }

        /// <summary>
        /// Connects first, so it can throw; a null metadata sequence merges nothing, and the result
        /// reports whether server information was obtained.
        /// </summary>
        public async Task<bool> TestMetaData(IEnumerable<IDictionary<string, string>> metadata)
        {
            await CheckWebServiceIsRunning();
            foreach (var answers in metadata ?? new IDictionary<string, string>[0])
            {
                foreach (var answer in answers)
                {
                    TemplateQuestions[answer.Key] = answer.Value;
                }
            }

            return IsFormConnected;
        }

        /// <summary>
        /// Throws only when the template has an instance GUID that matches no server template GUID,
        /// ignoring case; a null template, an empty GUID or a null TemplateInfos list passes when
        /// the GUID is empty.
        /// </summary>
        public async Task TestTemplate(QualetoTemplateBase template)
        {
            var infos = await GetTemplateInfosAsync();
            if (!string.IsNullOrEmpty(template?.InstanceGUID) && !(infos.TemplateInfos ?? new JsonTemplateInfo[0]).Any(info => string.Equals(info.Guid, template.InstanceGUID, StringComparison.OrdinalIgnoreCase)))
            {
                throw new Exception(string.Format(Resources.Resources.TemplateNotOnServer, template.TemplateName));
            }
        }

        /// <summary>
        /// Posts an Authenticate request with a special provider name, and any exception it raises
        /// is ignored so that connecting continues.
        /// </summary>
        private async Task CheckForUserBasedLicense()
        {
            try
            {
                var isUserBasedLicense = await Client.PostAsync<JsonIsUserBasedLicenseResponse>(new Authenticate
                {
                    provider = "islicenseusuallyuserbased"
                });
            }
            catch { }
        }

        /// <summary>
        /// Signs in with credentials, then checks licensing and server information. The connect and
        /// login events fire only after all three succeed, and Username is assigned after them, so
        /// UserLoggedIn handlers still see the previous value. An empty user name throws with the
        /// UsernameIsEmpty message, which the caller matches by text.
        /// </summary>
        private async Task CheckWebServiceIsRunning(string username, string password)
        {
            if (string.IsNullOrWhiteSpace(username))
            {
                throw new Exception(Resources.Resources.UsernameIsEmpty);
            }

            try
            {
                var authenticate = new Authenticate
                {
                    provider = @"Password",
                    UserName = username,
                    Password = string.IsNullOrWhiteSpace(password) ? @"pass" : password,
                    RememberMe = true,
                    Meta = new Dictionary<string, string> {{"Slurper", ""}}
                };

                await Client.SendAsync(authenticate);
                await CheckForUserBasedLicense();
                await GetServerInformation(username);

                OnClientConnected();
                OnUserLoggedIn(username);
                Username = username;
            }
            catch (WebServiceException exc)
            {
                // A 401 raises UserLoggedOut before the exception is rethrown.
                if ((HttpStatusCode)exc.StatusCode == HttpStatusCode.Unauthorized)
                {
                    OnUserLoggedOut(username);
                }

                throw;
            }
        }

        /// <summary>
        /// Works in three phases: probe the "version" endpoint, try the existing or SSO session,
        /// and on a 401 log in with credentials. For example, a reachable server answering 401 with
        /// SSO off raises GetLoginDetails, and if no handler supplies details the original 401 is
        /// rethrown.
        /// </summary>
        public async Task CheckWebServiceIsRunning(bool isFailedLogin = false)
        {
            try
            {
                // Any failure other than NotConfiguredException is replaced by a generic connect
                // error, so the original exception does not reach the caller.
                var response = await Client.GetAsync<object>(@"version");
            }
            catch (NotConfiguredException)
            {
                OnWebServiceError("Web service not configured");
                throw;
            }
            catch (Exception e)
            {
                OnWebServiceError(Resources.Resources.ConnectErrorMessage);
                throw new Exception(Resources.Resources.ConnectErrorMessage);
            }

            bool success;
            string userName;
            string password;
            Exception exc;
            try
            {
                await CheckForUserBasedLicense();

                if (WebService._enableQualetoCaptureSso)
                {
                    Username = B2CHelpers.UserName;
                }

                // This succeeds without a login when the client's cookie container still holds a
                // valid session.
                await GetServerInformation(string.IsNullOrEmpty(Username) ? string.Empty : Username);

                OnClientConnected();
                return;
            }
            catch (WebServiceException e)
            {
                exc = e;
                // Here success means the server demanded a login, not that the call worked.
                success = (e.StatusCode == (int) HttpStatusCode.Unauthorized);
            }

            if (success && WebService._enableQualetoCaptureSso)
            {
                await CheckWebServiceIsRunning(Username, string.Empty);
            }
            else if (success && OnGetLoginDetails(out userName, out password, isFailedLogin))
            {
                try
                {
                    await CheckWebServiceIsRunning(userName, password);
                }
                catch (WebServiceException e)
                {
                    // A rejected login calls back in with isFailedLogin set so the handler can
                    // show the failure; this repeats for as long as the handler keeps returning
                    // credentials that are refused.
                    if ((HttpStatusCode)e.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // Retry asking for credentials
                        await CheckWebServiceIsRunning(true);
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (Exception e)
                {
                    // Retry asking for credentials
                    if (e.Message == Resources.Resources.UsernameIsEmpty)
                    {
                        await CheckWebServiceIsRunning(true);
                    }
                    else
                    {
                        throw;
                    }
                }
            }
            else
            {
                throw exc;
            }
        }

        #region REST Web Service methods

        #region Templates

        /// <summary>
        /// The full connection check runs again on every listing, before the templates are
        /// requested.
        /// </summary>
        public async Task<GetJsonTemplateInfosResponse> GetTemplateInfosAsync()
        {
            await CheckWebServiceIsRunning();
            GetJsonTemplateInfosResponse response = await Client.GetAsync<GetJsonTemplateInfosResponse>(new GetJsonTemplateInfos());
            return response;
        }

        /// <summary>
        /// Does not connect first, so it needs an earlier successful connection for the session.
        /// </summary>
        public async Task<GetJsonTemplateResponse> GetTemplateAsync(string guid)
        {
            var request = new GetJsonTemplateRequest
            {
                Guid = guid
            };

            GetJsonTemplateResponse response = await Client.GetAsync<GetJsonTemplateResponse>(request);
            return response;
        }

        #endregion

        #region Picklists

        public async Task<JsonPicklistItemsResponse> GetPicklistItemsAsync(string templateGuid, string picklistGuid, IDictionary<string, string> answers)
        {
            var request = new GetJsonPicklistItems
            {
                TemplateGuid = templateGuid,
                Guid = picklistGuid,
                Answers = answers
            };
            var response = await Client.GetAsync<JsonPicklistItemsResponse>(request);
            return response;
        }

        #endregion

        #region Browsing

        public JsonBrowseResponse CurrentFolder { get; private set; }

        /// <summary>
        /// ServerInformation must already be set, or reading its version throws. Servers older than
        /// the JsonBrowseRequest2 version receive only the path, and answers are dropped;
        /// CurrentFolder is updated in both cases.
        /// </summary>
        public async Task<JsonBrowseResponse> BrowseAsync(string path, IDictionary<string, string> answers)
        {
            Version version = new Version(ServerInformation.ServerVersion);
            Version requiredVersionJsonBrowseRequest2 = new Version(RequiredHpnVersionJsonBrowseRequest2);
            if (version >= requiredVersionJsonBrowseRequest2)
            {
                var response = await Client.GetAsync<JsonBrowseResponse>(new JsonBrowseRequest2
                {
                    Path = path,
                    Answers = answers,
                });

                CurrentFolder = response;
                return response;
            }
            else
            {
                var response = await Client.GetAsync<JsonBrowseResponse>(new JsonBrowseRequest
                {
                    Path = path,
                });

                CurrentFolder = response;
                return response;
            }
        }

        /// <summary>
        /// No version check here, and CurrentFolder is left unchanged.
        /// </summary>
        public async Task<JsonBrowseResponse> BrowsePicklistAsync(string templateGuid, string picklistGuid, string path, IDictionary<string, string> answers)
        {
            var request = new JsonBrowsePicklistRequest
            {
                TemplateGuid = templateGuid,
                PicklistGuid = picklistGuid,
                Path = path,
                Answers = answers
            };

            var response = await Client.GetAsync<JsonBrowseResponse>(request);
            return response;
        }

        #endregion

        #region Uploading

        /// <summary>
        /// Uploads in two steps: the raw file goes to the upload endpoint under a generated name,
        /// and then the metadata referencing that name is posted. For example, "C:\docs\report.pdf"
        /// gives UploadFileName as 32 upper-case hex digits plus ".pdf" and OriginalFileName
        /// "report.pdf"; the caller's metadata object is changed in place.
        /// </summary>
        public async Task<JsonMetadataUploadResponse> UploadAsync(string fileName, JsonMetadataUploadRequest metadata, UploadProgressDelegate progressCallback)
        {
            // Generate new UploadId
            var guid = System.Guid.NewGuid();
            var uploadId = guid.ToString("N").ToUpperInvariant();
            metadata.UploadFileName = uploadId + System.IO.Path.GetExtension(fileName);
            metadata.OriginalFileName = System.IO.Path.GetFileName(fileName);

            await DoHttpUpload(fileName, metadata, progressCallback);
            var response = await Client.PostAsync<JsonMetadataUploadResponse>(metadata);

            return response;
        }

        /// <summary>
        /// Streams the file in 16 KB buffers through the upload client, whose timeout is infinite.
        /// Progress is reported to the callback together with the file length; Progress&lt;long&gt;
        /// raises its event on the synchronization context captured when it is created.
        /// </summary>
        private async Task DoHttpUpload(string fileName, JsonMetadataUploadRequest metadata, UploadProgressDelegate progressCallback)
        {
            using (var fileStream = System.IO.File.OpenRead(fileName))
            {
                BufferedStreamContent content = null;

                try
                {
                    Progress<long> progress = new Progress<long>();
                    var total = fileStream.Length;

                    progress.ProgressChanged += (sender, e) => progressCallback(sender, total, e);
                    content = new BufferedStreamContent(fileStream, progress, 16 * (int)Sizes.Kilobyte);

                    var request = new JsonFileUploadRequest();
                    request.FileName = metadata.UploadFileName;

                    var uploadResult = await UploadClient.PostAsync(request.ToPostUrl(), content);

                    // A non-success status throws here, so UploadAsync never posts metadata for a
                    // file that failed to upload.
                    uploadResult.EnsureSuccessStatusCode();
                    var responseString = await uploadResult.Content.ReadAsStringAsync();
                    var jsonResponse = responseString.FromJson<JsonFileUploadResponse>();
                }
                finally
                {
                    if (content != null)
                    {
                        content.Dispose();
                    }
                }
            }
        }

        #endregion
        #endregion

        /// <summary>
        /// With no handler attached this returns false, and CheckWebServiceIsRunning then rethrows
        /// the 401.
        /// </summary>
        private bool OnGetLoginDetails(out string username, out string password, bool isFailedLogin)
        {
            username = null;
            password = null;

            return GetLoginDetails?.Invoke(this, out username, out password, isFailedLogin) ?? false;
        }

        private void OnUserLoggedIn(string username)
        {
            UserLoggedIn?.Invoke(this, username);
        }

        private void OnUserLoggedOut(string username)
        {
            UserLoggedOut?.Invoke(this, username);
        }

        private void OnClientConnected()
        {
            // The timestamp is recorded before the event so handlers that read Session see the new
            // connect time.
            _connectedAt = DateTime.Now.ToString("yyyyMMddHHmmss");
            ClientConnected?.Invoke(this);
        }

        private void OnWebServiceError(string errorMessage)
        {
            WebServiceError?.Invoke(this, errorMessage);
        }
    }
}
