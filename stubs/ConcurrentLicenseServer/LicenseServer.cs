// Stand-in for the concurrent-licence REST server that Qualeto.ConcurrentLicense.ConcurrentLicenseApi calls.
// It answers POST {Url}/Login (headers userName, Password, SessionId) and POST {Url}/Logout (header userName)
// with the JSON the client reads (Success, Message, ExpiryDate, SessionId). No licence is ever valid here:
// a login is always refused (Success false, no session, no expiry), so no one holds a seat to log out of.
using System;
using System.Net;
using System.Text;
using System.Threading;

namespace ConcurrentLicenseServer
{
    public sealed class LicenseServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private Thread _thread;

        public LicenseServer(int port)
        {
            _listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Serve) { IsBackground = true };
            _thread.Start();
        }

        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                try
                {
                    Answer(context);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    // The client went away or the listener already answered (411 for a POST without a length).
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string userName = request.Headers["userName"];
            string body = null;

            if (request.HttpMethod != "POST")
                response.StatusCode = (int)HttpStatusCode.MethodNotAllowed;
            else if (string.IsNullOrEmpty(userName))
                response.StatusCode = (int)HttpStatusCode.BadRequest;
            else if (path.EndsWith("/Login", StringComparison.OrdinalIgnoreCase))
                body = Refusal(string.Format("No concurrent licence seat is available for {0}.", userName)) +
                       ",\"ExpiryDate\":null,\"SessionId\":null}";
            else if (path.EndsWith("/Logout", StringComparison.OrdinalIgnoreCase))
                body = Refusal(string.Format("{0} holds no concurrent licence seat.", userName)) + "}";
            else
                response.StatusCode = (int)HttpStatusCode.NotFound;

            if (body != null)
            {
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                response.ContentType = "application/json; charset=utf-8";
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }

            response.Close();
        }

        // The opening of the JSON object both answers share (Success false); the caller closes it.
        private static string Refusal(string message)
        {
            return string.Format("{{\"Success\":false,\"Message\":\"{0}\"",
                message.Replace("\\", "\\\\").Replace("\"", "\\\""));
        }
    }
}
