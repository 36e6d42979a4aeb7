// Stand-in for the RenmeNex repository server (not available): the REST calls the RenmeNex connector makes,
// done for real on an in-memory repository. The identity port issues bearer tokens for the users it is
// given (OIDC password grant); the content port keeps folders and documents (a "Company Home" root with
// "User Homes\<user>" and "Shared"; admin's home is the root), their metadata and content as sent, answers
// CMIS name searches, locks, and serves the document type classes it is given.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace RenmeNexServer
{
    public class Node
    {
        public string Id = Guid.NewGuid().ToString();
        public string Name;
        public string NodeType;
        public Node Parent;
        public bool IsFolder;
        public bool IsLocked;
        public string Title;
        public JObject Properties = new JObject();
        public byte[] Content;
        public string CreatedBy;
        public DateTime CreatedAt = DateTime.UtcNow;
        public DateTime ModifiedAt = DateTime.UtcNow;
        public readonly List<Node> Children = new List<Node>();

        public Node Child(string name) => Children.FirstOrDefault(c => c.Name == name);
    }

    public sealed class Server : IDisposable
    {
        private const string V1 = "/alfresco/api/-default-/public/alfresco/versions/1/nodes/";
        private const string TokenPath = "/auth/realms/renmenex/protocol/openid-connect/token";
        private readonly object _lock = new object();
        private readonly IDictionary<string, string> _users;
        private readonly ConcurrentDictionary<string, string> _tokens = new ConcurrentDictionary<string, string>();
        private readonly Dictionary<string, Node> _nodes = new Dictionary<string, Node>();
        private readonly List<JObject> _classes = new List<JObject>();
        private readonly HttpsListener _content;
        private readonly HttpsListener _identity;

        public Server(int contentPort, int identityPort, X509Certificate2 certificate, IDictionary<string, string> users)
        {
            _users = users;
            Root = Add(null, "Company Home", "cm:folder", "admin");
            var homes = Add(Root, "User Homes", "cm:folder", "admin");
            Shared = Add(Root, "Shared", "cm:folder", "admin");
            foreach (var user in users.Keys.Where(u => u != "admin"))
                Add(homes, user, "cm:folder", user);
            _content = new HttpsListener(contentPort, certificate, HandleContent);
            _identity = new HttpsListener(identityPort, certificate, HandleIdentity);
        }

        public Node Root { get; }

        public Node Shared { get; }

        public int ContentPort => _content.Port;

        public int IdentityPort => _identity.Port;

        /// <summary>
        /// Adds a document type class (the JSON the classes call returns: name, title, parent, properties).
        /// </summary>
        public void AddClass(JObject definition)
        {
            lock (_lock)
                _classes.Add(definition);
        }

        /// <summary>
        /// The node at a path of names below the root, or null.
        /// </summary>
        public Node Find(params string[] names)
        {
            lock (_lock)
                return names.Aggregate(Root, (node, name) => node?.Child(name));
        }

        public Node Home(string user) => user == "admin" ? Root : Find("User Homes", user);

        private Node Add(Node parent, string name, string type, string user)
        {
            var node = new Node { Name = name, NodeType = type, Parent = parent, IsFolder = type == "cm:folder", CreatedBy = user };
            parent?.Children.Add(node);
            _nodes[node.Id] = node;
            return node;
        }

        private HttpResponse HandleIdentity(HttpRequest request)
        {
            if (request.Method != "POST" || request.Path != TokenPath)
                return Error(404, "Not found");
            var form = request.Text.Split('&').Select(p => p.Split('=')).ToDictionary(
                p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
            form.TryGetValue("username", out var user);
            form.TryGetValue("password", out var password);
            if (!form.TryGetValue("grant_type", out var grant) || grant != "password" || user == null ||
                !_users.TryGetValue(user, out var known) || known != password)
                return HttpResponse.Json(401, "{\"error\":\"invalid_grant\",\"error_description\":\"Invalid user credentials\"}");
            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = user;
            // The answer reports expires_in 300, which OAuth 2.0 defines as the token's lifetime
            // in seconds, but this stub never removes an entry from _tokens, so HandleContent
            // accepts a token for as long as the server runs.
            return HttpResponse.Json(200, new JObject { ["access_token"] = token, ["expires_in"] = 300, ["refresh_expires_in"] = 1800,
                ["token_type"] = "Bearer", ["not-before-policy"] = 0, ["session_state"] = Guid.NewGuid().ToString(), ["scope"] = "profile email" }.ToString());
        }

        private HttpResponse HandleContent(HttpRequest request)
        {
            request.Headers.TryGetValue("Authorization", out var authorization);
            if (authorization == null || !authorization.StartsWith("Bearer ") || !_tokens.TryGetValue(authorization.Substring(7), out var user))
                return Error(401, "Authentication failed");
            lock (_lock)
            {
                if (request.Path == "/alfresco/service/api/classes" && request.Method == "GET")
                {
                    var nsp = Regex.Match(request.Query, "(?:^|&)nsp=([^&]*)").Groups[1].Value;
                    return HttpResponse.Json(200, new JArray(_classes.Where(c => ((string)c["name"]).StartsWith(nsp + ":"))).ToString());
                }
                var properties = Regex.Match(request.Path, "^/alfresco/service/api/classes/([^/]+)/properties$");
                if (properties.Success && request.Method == "GET")
                {
                    var definition = _classes.FirstOrDefault(c => ((string)c["name"]).Replace(':', '_') == properties.Groups[1].Value);
                    return definition == null ? Error(404, "Unknown class")
                        : HttpResponse.Json(200, new JArray(((JObject)definition["properties"] ?? new JObject()).Properties().Select(p => p.Value)).ToString());
                }
                if (request.Path == "/alfresco/api/-default-/public/search/versions/1/search" && request.Method == "POST")
                    return Search(JObject.Parse(request.Text));
                if (!request.Path.StartsWith(V1))
                    return Error(404, "Not found");
                var parts = request.Path.Substring(V1.Length).Split('/');
                var node = parts[0] == "-my-" ? Home(user) : parts[0] == "-shared-" ? Shared : parts[0] == "-root-" ? Root
                    : _nodes.TryGetValue(parts[0], out var found) ? found : null;
                if (node == null)
                    return Error(404, "The entity with id: " + parts[0] + " was not found");
                var action = parts.Length > 1 ? parts[1] : "";
                switch (request.Method + " " + action)
                {
                    case "GET ":
                        return Entry(200, node);
                    case "PUT ":
                        var update = JObject.Parse(request.Text);
                        if (update["name"]?.Type == JTokenType.String)
                            node.Name = (string)update["name"];
                        if (update["properties"] is JObject values)
                            node.Properties.Merge(values);
                        node.ModifiedAt = DateTime.UtcNow;
                        return Entry(200, node);
                    case "GET children":
                        var foldersOnly = Uri.UnescapeDataString(request.Query).Contains("isFolder=true");
                        var children = node.Children.Where(c => !foldersOnly || c.IsFolder).Select(c => new JObject { ["entry"] = Json(c) }).ToList();
                        return HttpResponse.Json(200, new JObject { ["list"] = new JObject {
                            ["pagination"] = new JObject { ["count"] = children.Count, ["hasMoreItems"] = false, ["totalItems"] = children.Count, ["skipCount"] = 0, ["maxItems"] = 10000 },
                            ["entries"] = new JArray(children) } }.ToString());
                    case "POST children":
                        return Create(node, JObject.Parse(request.Text), user);
                    case "PUT content":
                        node.Content = request.Body;
                        node.ModifiedAt = DateTime.UtcNow;
                        return Entry(200, node);
                    case "GET content":
                        return node.Content == null ? Error(404, "No content") : new HttpResponse { ContentType = "application/octet-stream", Body = node.Content };
                    case "POST lock":
                    case "POST unlock":
                        node.IsLocked = action == "lock";
                        return Entry(200, node);
                }
                return Error(405, "Method not allowed");
            }
        }

        private HttpResponse Create(Node parent, JObject body, string user)
        {
            var name = (string)body["name"];
            var type = (string)body["nodeType"] ?? "cm:content";
            if (string.IsNullOrWhiteSpace(name))
                return Error(400, "A name is required");
            if (type != "cm:folder" && type != "cm:content" && _classes.All(c => (string)c["name"] != type))
                return Error(400, "Type unknown: " + type);
            if (parent.Child(name) != null)
                return Error(409, "Duplicate child name not allowed: " + name);
            var node = Add(parent, name, type, user);
            node.Title = (string)body["title"];
            if (body["properties"] is JObject values)
                node.Properties = values;
            return Entry(201, node);
        }

        private HttpResponse Search(JObject body)
        {
            // Only this one exact statement shape is understood: lower-case select, upper-case
            // WHERE and a single cmis:name equality. Any other CMIS query, even one the CMIS query
            // language allows, gets 400 here.
            var query = Regex.Match((string)body["query"]?["query"] ?? "", @"^select \* from cmis:(folder|document) WHERE cmis:name = '(.*)'$");
            if (!query.Success)
                return Error(400, "Unsupported query");
            var folder = query.Groups[1].Value == "folder";
            var name = Regex.Replace(query.Groups[2].Value, @"\\(.)", "$1");
            var entries = _nodes.Values.Where(n => n.IsFolder == folder && n.Name == name).Select(n => new JObject { ["entry"] = Json(n) }).ToList();
            return HttpResponse.Json(200, new JObject { ["list"] = new JObject {
                ["pagination"] = new JObject { ["count"] = entries.Count, ["hasMoreItems"] = false, ["totalItems"] = entries.Count, ["skipCount"] = 0, ["maxItems"] = 100 },
                ["entries"] = new JArray(entries) } }.ToString());
        }

        private static HttpResponse Entry(int status, Node node) => HttpResponse.Json(status, new JObject { ["entry"] = Json(node) }.ToString());

        private static JObject Json(Node node)
        {
            var user = new JObject { ["id"] = node.CreatedBy, ["displayName"] = node.CreatedBy };
            var json = new JObject
            {
                ["id"] = node.Id, ["name"] = node.Name, ["nodeType"] = node.NodeType, ["parentId"] = node.Parent?.Id,
                ["isFolder"] = node.IsFolder, ["isFile"] = !node.IsFolder, ["isLocked"] = node.IsLocked,
                ["createdAt"] = node.CreatedAt.ToString("o"), ["modifiedAt"] = node.ModifiedAt.ToString("o"),
                ["createdByUser"] = user, ["modifiedByUser"] = user, ["properties"] = node.Properties, ["aspectNames"] = new JArray()
            };
            if (!node.IsFolder)
                json["content"] = new JObject { ["mimeType"] = "application/octet-stream", ["sizeInBytes"] = node.Content?.Length ?? 0 };
            return json;
        }

        private static HttpResponse Error(int status, string summary) =>
            HttpResponse.Json(status, new JObject { ["error"] = new JObject { ["errorKey"] = summary, ["statusCode"] = status, ["briefSummary"] = summary,
                ["stackTrace"] = "", ["descriptionURL"] = "" } }.ToString());

        public void Dispose()
        {
            _content.Dispose();
            _identity.Dispose();
        }
    }
}
