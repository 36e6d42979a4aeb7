// Stand-in for the product's own server (not available): the ServiceStack JSON service that
// ZallaLor.Client.Networking.WebService calls, on ServiceStack's routes /json/reply/<Type>.
// Here it does the work on files in its data folder: templates/*.json (JsonTemplate), picklists/<guid>.json
// (JsonPicklistItem[]), browse/ (folders listed by path); uploads are stored in uploads/ with their metadata
// and listed back by GET /uploads; POST /api/Clients stands in for the cloud client registration (clients/).
// Users given to it sign in through Authenticate (a session cookie);
// a wrong password and a call without a session get 401.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using ServiceStack;
using ServiceStack.Text;
using ZallaLor.WebService.Json.Dto;

namespace ZallaLorServer
{
    public class Server : IDisposable
    {
        private const string SessionCookie = "ss-id";
        private readonly HttpListener _listener = new HttpListener();
        private readonly IDictionary<string, string> _users;
        private readonly ConcurrentDictionary<string, string> _sessions = new ConcurrentDictionary<string, string>();
        private readonly string _root;
        private Thread _thread;

        public Server(int port, string dataFolder, IDictionary<string, string> users)
        {
            _root = Path.GetFullPath(dataFolder);
            _users = users;
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            foreach (var dir in new[] { "templates", "picklists", "browse", "uploads", "clients" })
                Directory.CreateDirectory(Path.Combine(_root, dir));
        }

        public string Version { get; set; } = "9.6.0.0";

        public string Edition { get; set; } = "Professional Edition";

        public string[] SupportedDocumentFormats { get; set; } = { ".pdf", ".tif", ".tiff", ".jpg", ".png" };

        public string UploadFolder => Path.Combine(_root, "uploads");

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "ZallaLorServer" };
            _thread.Start();
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                object result = Dispatch(context.Request, response);
                Reply(response, 200, result);
            }
            catch (HttpException e)
            {
                // Errors go out as a flat object with ErrorCode and Message, unlike ServiceStack,
                // which wraps them in a ResponseStatus object.
                Reply(response, e.Status, new Dictionary<string, string> { { "ErrorCode", e.Status.ToString() }, { "Message", e.Message } });
            }
            catch (Exception e)
            {
                Reply(response, 500, new Dictionary<string, string> { { "ErrorCode", e.GetType().Name }, { "Message", e.Message } });
            }
        }

        private static void Reply(HttpListenerResponse response, int status, object result)
        {
            try
            {
                byte[] body = Encoding.UTF8.GetBytes(result == null ? "{}" : JsonSerializer.SerializeToString(result, result.GetType()));
                response.StatusCode = status;
                response.ContentType = "application/json";
                response.ContentLength64 = body.Length;
                response.OutputStream.Write(body, 0, body.Length);
                response.Close();
            }
            catch (Exception)
            {
                response.Abort();
            }
        }

        private object Dispatch(HttpListenerRequest request, HttpListenerResponse response)
        {
            string path = request.Url.AbsolutePath.TrimEnd('/');
            if (path.Equals("/version", StringComparison.OrdinalIgnoreCase))
                return new Dictionary<string, string> { { "Version", Version } };
            if (path.Equals("/api/Clients", StringComparison.OrdinalIgnoreCase) && request.HttpMethod == "POST")
                return RegisterClient(request);
            if (path.Equals("/uploads", StringComparison.OrdinalIgnoreCase))
            {
                RequireSession(request);
                return ListUploads();
            }

            const string replyRoute = "/json/reply/";
            if (!path.StartsWith(replyRoute, StringComparison.OrdinalIgnoreCase))
                throw new HttpException(404, "No route " + path);

            string operation = path.Substring(replyRoute.Length);
            if (operation == nameof(Authenticate))
                return Authenticate(ReadBody<Authenticate>(request), request, response);

            RequireSession(request);
            switch (operation)
            {
                case nameof(JsonServerInformationRequest):
                    return ServerInformation(ReadQuery<JsonServerInformationRequest>(request));
                case nameof(GetJsonTemplateInfos):
                    return new GetJsonTemplateInfosResponse(LoadTemplates().Select(t => Info(t)));
                case nameof(GetJsonTemplateRequest):
                    return GetTemplate(ReadQuery<GetJsonTemplateRequest>(request).Guid);
                case nameof(GetJsonPicklistItems):
                    return GetPicklist(ReadQuery<GetJsonPicklistItems>(request).Guid);
                case nameof(JsonBrowseRequest):
                case nameof(JsonBrowseRequest2):
                case nameof(JsonBrowsePicklistRequest):
                    return Browse(ReadQuery<JsonBrowseRequest>(request).Path);
                case nameof(JsonFileUploadRequest):
                    return StoreFile(request);
                case nameof(JsonMetadataUploadRequest):
                    return StoreMetadata(request);
                default:
                    throw new HttpException(404, "Unknown operation " + operation);
            }
        }

        private object Authenticate(Authenticate authenticate, HttpListenerRequest request, HttpListenerResponse response)
        {
            switch ((authenticate.provider ?? string.Empty).ToLowerInvariant())
            {
                case "islicenseusuallyuserbased":
                    return new JsonIsUserBasedLicenseResponse { IsUserBased = _users.Count > 0 };
                case "logout":
                    string sessionId = request.Cookies[SessionCookie]?.Value;
                    if (sessionId != null)
                        _sessions.TryRemove(sessionId, out _);
                    return new Dictionary<string, string>();
                default:
                    if (authenticate.UserName == null || !_users.TryGetValue(authenticate.UserName, out string password) || password != authenticate.Password)
                        throw new HttpException(401, "Invalid UserName or Password");
                    string newSession = Guid.NewGuid().ToString("N");
                    _sessions[newSession] = authenticate.UserName;
                    response.AppendCookie(new Cookie(SessionCookie, newSession, "/"));
                    return new Dictionary<string, string> { { "UserName", authenticate.UserName }, { "SessionId", newSession } };
            }
        }

        // The cloud service's client registration: a signed-in web app (WebAppToken) registers a scanner by name.
        private Dictionary<string, string> RegisterClient(HttpListenerRequest request)
        {
            if (string.IsNullOrEmpty(request.Headers["WebAppToken"]))
                throw new HttpException(401, "No WebAppToken");
            var client = JsonObject.Parse(ReadText(request));
            if (string.IsNullOrWhiteSpace(client["Name"]))
                throw new HttpException(400, "Name is required");
            var registered = new Dictionary<string, string>
            {
                { "Id", Guid.NewGuid().ToString("N") },
                { "Name", client["Name"] },
                { "Description", client["Description"] },
                { "ClientRegistrationCode", Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant() }
            };
            File.WriteAllText(InFolder("clients", registered["Id"] + ".json"), JsonSerializer.SerializeToString(registered));
            return registered;
        }

        private void RequireSession(HttpListenerRequest request)
        {
            string sessionId = request.Cookies[SessionCookie]?.Value;
            if (_users.Count > 0 && (sessionId == null || !_sessions.ContainsKey(sessionId)))
                throw new HttpException(401, "Not authenticated");
        }

        private JsonServerInformationResponse ServerInformation(JsonServerInformationRequest request)
        {
            return new JsonServerInformationResponse
            {
                ServerVersion = Version,
                HpnVersion = Version,
                Edition = Edition,
                ClientId = request.ClientId,
                ClientName = request.ClientHostName,
                SupportedDocumentFormats = SupportedDocumentFormats
            };
        }

        private List<JsonTemplate> LoadTemplates()
        {
            return Directory.GetFiles(Path.Combine(_root, "templates"), "*.json")
                .Select(f => JsonSerializer.DeserializeFromString<JsonTemplate>(File.ReadAllText(f)))
                .ToList();
        }

        private static ClientTemplateModificationInfo Info(JsonTemplate template)
        {
            return new ClientTemplateModificationInfo
            {
                Guid = template.Guid,
                TemplateModificationDateTime = template.TemplateModificationDate,
                IconModificationDateTime = template.IconModificationDate
            };
        }

        private GetJsonTemplateResponse GetTemplate(string guid)
        {
            JsonTemplate template = LoadTemplates().FirstOrDefault(t => string.Equals(t.Guid, guid, StringComparison.OrdinalIgnoreCase))
                                    ?? throw new HttpException(404, "No template " + guid);
            return new GetJsonTemplateResponse(new ClientTemplateInfo
            {
                ModificationInfo = Info(template),
                Name = template.Name,
                Description = template.Description,
                Icon = template.Icon,
                GlobalQuestions = template.GlobalQuestions,
                TemplateQuestions = template.TemplateQuestions,
                ScanSettings = template.ScanSettings
            });
        }

        private JsonPicklistItemsResponse GetPicklist(string guid)
        {
            string file = InFolder("picklists", guid + ".json");
            if (!File.Exists(file))
                throw new HttpException(404, "No picklist " + guid);
            return new JsonPicklistItemsResponse(guid, JsonSerializer.DeserializeFromString<JsonPicklistItem[]>(File.ReadAllText(file)));
        }

        private JsonBrowseResponse Browse(string path)
        {
            string folder = InFolder("browse", path ?? string.Empty);
            if (!Directory.Exists(folder))
                throw new HttpException(404, "No folder " + path);
            return new JsonBrowseResponse
            {
                Path = path,
                Folders = Directory.GetDirectories(folder).Select(Path.GetFileName).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToArray()
            };
        }

        private JsonFileUploadResponse StoreFile(HttpListenerRequest request)
        {
            string id = request.QueryString["FileName"];
            using (var file = File.Create(InFolder("uploads", id)))
                request.InputStream.CopyTo(file);
            return new JsonFileUploadResponse();
        }

        private JsonMetadataUploadResponse StoreMetadata(HttpListenerRequest request)
        {
            string body = ReadText(request);
            var metadata = JsonObject.Parse(body);
            string id = metadata["UploadFileName"];
            bool stored = id != null && File.Exists(InFolder("uploads", id));
            if (stored)
                File.WriteAllText(InFolder("uploads", id + ".metadata.json"), body);
            return new JsonMetadataUploadResponse
            {
                TemplateGuid = metadata["TemplateGuid"],
                InError = !stored,
                ErrorMessage = stored ? null : "No uploaded file " + id
            };
        }

        private List<Dictionary<string, string>> ListUploads()
        {
            return Directory.GetFiles(UploadFolder, "*.metadata.json")
                .Select(f => new Dictionary<string, string>
                {
                    { "Id", Path.GetFileName(f).Substring(0, Path.GetFileName(f).Length - ".metadata.json".Length) },
                    { "Metadata", File.ReadAllText(f) }
                })
                .ToList();
        }

        private string InFolder(string folder, string name)
        {
            string baseFolder = Path.Combine(_root, folder);
            string full = Path.GetFullPath(Path.Combine(baseFolder, name.TrimStart('/', '\\')));
            if (!full.StartsWith(baseFolder, StringComparison.Ordinal))
                throw new HttpException(400, "Path outside the data folder");
            return full;
        }

        private static string ReadText(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        private static T ReadBody<T>(HttpListenerRequest request)
        {
            return JsonSerializer.DeserializeFromString<T>(ReadText(request));
        }

        // The client sends a GET's request DTO as a query string of JSV values (ServiceStack's QueryStringSerializer),
        // each read on its own into the property of its name.
        private static T ReadQuery<T>(HttpListenerRequest request)
        {
            var query = request.QueryString;
            var dto = Activator.CreateInstance<T>();
            foreach (var property in typeof(T).GetProperties().Where(p => p.CanWrite && query[p.Name] != null))
                property.SetValue(dto, TypeSerializer.DeserializeFromString(query[property.Name], property.PropertyType));
            return dto;
        }

        private class HttpException : Exception
        {
            public HttpException(int status, string message) : base(message)
            {
                Status = status;
            }

            public int Status { get; }
        }
    }
}
