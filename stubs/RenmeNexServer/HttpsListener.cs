// Stand-in for the RenmeNex repository server (not available): the HTTPS transport. It accepts TLS
// connections on 127.0.0.1 with the certificate it is given, reads one HTTP/1.1 request a connection
// (Content-Length or chunked body, answering "Expect: 100-continue") and writes the handler's response.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace RenmeNexServer
{
    public class HttpRequest
    {
        public string Method;
        public string Path;
        public string Query = "";
        public Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public byte[] Body = new byte[0];

        public string Text => Encoding.UTF8.GetString(Body);
    }

    public class HttpResponse
    {
        public int Status = 200;
        public string ContentType = "application/json";
        public byte[] Body = new byte[0];

        public static HttpResponse Json(int status, string json) =>
            new HttpResponse { Status = status, Body = Encoding.UTF8.GetBytes(json) };
    }

    public sealed class HttpsListener : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly X509Certificate2 _certificate;
        private readonly Func<HttpRequest, HttpResponse> _handler;

        public HttpsListener(int port, X509Certificate2 certificate, Func<HttpRequest, HttpResponse> handler)
        {
            _certificate = certificate;
            _handler = handler;
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    ThreadPool.QueueUserWorkItem(_ => Serve(client));
                }
            }
            catch (SocketException)
            {
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var ssl = new SslStream(client.GetStream()))
            {
                try
                {
                    ssl.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12, false);
                    var request = Read(ssl);
                    HttpResponse response;
                    try
                    {
                        response = _handler(request);
                    }
                    catch (Exception ex)
                    {
                        response = HttpResponse.Json(500, "{\"error\":{\"errorKey\":\"framework.exception.ApiDefault\",\"statusCode\":500,\"briefSummary\":" +
                                                          Newtonsoft.Json.JsonConvert.ToString(ex.Message) + "}}");
                    }
                    var head = "HTTP/1.1 " + response.Status + " " + ((HttpStatusCode)response.Status) + "\r\nContent-Type: " + response.ContentType +
                               "\r\nContent-Length: " + response.Body.Length + "\r\nConnection: close\r\n\r\n";
                    var headBytes = Encoding.ASCII.GetBytes(head);
                    ssl.Write(headBytes, 0, headBytes.Length);
                    ssl.Write(response.Body, 0, response.Body.Length);
                    ssl.Flush();
                }
                catch (IOException)
                {
                }
                catch (AuthenticationException)
                {
                }
            }
        }

        private static HttpRequest Read(Stream stream)
        {
            var requestLine = ReadLine(stream).Split(' ');
            var request = new HttpRequest { Method = requestLine[0] };
            var target = requestLine[1];
            var q = target.IndexOf('?');
            request.Path = Uri.UnescapeDataString(q < 0 ? target : target.Substring(0, q));
            if (q >= 0)
                request.Query = target.Substring(q + 1);
            string line;
            while ((line = ReadLine(stream)).Length > 0)
            {
                var colon = line.IndexOf(':');
                request.Headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
            }
            if (request.Headers.TryGetValue("Expect", out var expect) && expect.Equals("100-continue", StringComparison.OrdinalIgnoreCase))
            {
                var cont = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                stream.Write(cont, 0, cont.Length);
                stream.Flush();
            }
            var body = new MemoryStream();
            if (request.Headers.TryGetValue("Transfer-Encoding", out var encoding) && encoding.Contains("chunked"))
            {
                int size;
                while ((size = Convert.ToInt32(ReadLine(stream).Split(';')[0], 16)) > 0)
                {
                    Copy(stream, body, size);
                    ReadLine(stream);
                }
                ReadLine(stream);
            }
            else if (request.Headers.TryGetValue("Content-Length", out var length))
            {
                Copy(stream, body, int.Parse(length));
            }
            request.Body = body.ToArray();
            return request;
        }

        private static void Copy(Stream from, Stream to, int count)
        {
            var buffer = new byte[8192];
            while (count > 0)
            {
                var read = from.Read(buffer, 0, Math.Min(buffer.Length, count));
                if (read <= 0)
                    throw new IOException("Connection closed");
                to.Write(buffer, 0, read);
                count -= read;
            }
        }

        private static string ReadLine(Stream stream)
        {
            var line = new StringBuilder();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                    line.Append((char)b);
            }
            if (b < 0 && line.Length == 0)
                throw new IOException("Connection closed");
            return line.ToString();
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
