// Stand-in for the licence portal that ZallaLor.LicensePortal.PortalApi calls (the real portal can't be had).
// It listens on http://127.0.0.1:<port>/ and answers each call in the shape PortalApi reads, always refusing:
// it holds no licence keys, so verify and activate get 400 {"title": "... is not known"}, deactivate gets 400
// {"title": "... is not activated"}, the update check gets 400 (nothing published), phone-home gets false.
// Any other path is 404.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace LicensePortalServer
{
    public sealed class PortalServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        public PortalServer(int port)
        {
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        }

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException)
                {
                    return;
                }

                try
                {
                    Answer(context.Request, context.Response);
                }
                catch (Exception e) when (e is HttpListenerException || e is IOException)
                {
                    // The client gave up waiting (PortalApi waits 5 seconds).
                }
            }
        }

        private static void Answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            string[] path = request.Url.AbsolutePath.Trim('/').Split('/');
            string key = path.Length == 2 ? Uri.UnescapeDataString(path[0]) : null;
            string method = request.HttpMethod;

            if (method == "GET" && path.Length == 2 && path[0] == "claim" && path[1] == "verify")
                Refuse(response, $"Licence key '{request.QueryString["licenseGuid"]}' is not known.");
            else if (method == "POST" && key != null && path[1] == "activate-extended")
                Refuse(response, string.IsNullOrWhiteSpace(new StreamReader(request.InputStream).ReadToEnd())
                    ? "The activation request is empty."
                    : $"Licence key '{key}' is not known and cannot be activated.");
            else if (method == "DELETE" && key != null && path[1] == "deactivate")
                Refuse(response, $"Licence key '{key}' is not activated on machine '{request.QueryString["fingerPrint"]}'.");
            else if (method == "GET" && path.Length == 2 && path[0] == "AppUpdates")
                Refuse(response, $"No update is published for application {path[1]}.");
            else if (method == "PUT" && key != null && path[1] == "phone-home")
                Write(response, HttpStatusCode.OK, "false");
            else
                Write(response, HttpStatusCode.NotFound, null);
        }

        private static void Refuse(HttpListenerResponse response, string title)
        {
            string json = title.Replace("\\", "\\\\").Replace("\"", "\\\"");
            Write(response, HttpStatusCode.BadRequest, $"{{\"title\":\"{json}\",\"status\":400}}");
        }

        private static void Write(HttpListenerResponse response, HttpStatusCode status, string body)
        {
            response.StatusCode = (int)status;
            response.ContentType = "application/json; charset=utf-8";
            response.Close(Encoding.UTF8.GetBytes(body ?? ""), false);
        }
    }
}
