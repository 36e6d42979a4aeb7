/*
 * Sends login and logout requests to a REST service at the address in Url and turns their JSON
 * replies into response objects. Each successful login stores the session number from the reply in
 * a static field, which the next login sends back as a header, so every caller of the class shares
 * one session value. Both methods return null when the reply status is not OK or when the request
 * throws. Login errors are logged; logout errors are dropped.
 */
using NLog;
using System;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using Qualeto.ConcurrentLicense.Dto;

namespace Qualeto.ConcurrentLicense
{
    public static class ConcurrentLicenseApi
    {
        private static string _url;
        /// <summary>
        /// Null until a login reply carries a session number; each successful login overwrites it,
        /// with null if the reply has none.
        /// </summary>
        private static int? _sessionId;

        /// <summary>
        /// Gets or sets url to rest API 
        /// </summary>
        public static string Url
        {
            get => _url;
            // Null is rejected, so once set, Url can only be changed to another address.
            set => _url = value ?? throw new ArgumentNullException(nameof(value));
        }

        public static async Task<LoginResponse> LoginAsync(string userName, string password)
        {
            try
            {
                // Appends "/Login" to Url, so a Url ending in "/" gives two slashes before Login.
                string url = $"{_url}/Login";

                var client = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(30),
                    BaseAddress = new Uri(url)
                };

                // Credentials and session travel only as headers; the POST below has no body.
                client.DefaultRequestHeaders.Add("userName", userName);
                client.DefaultRequestHeaders.Add("Password", password);
                // Before the first session is known, the header is added with a null value.
                client.DefaultRequestHeaders.Add("SessionId",
                    _sessionId is null ? null : $"{_sessionId}");

                // An empty relative URI makes the POST go to BaseAddress itself.
                var httpRepsonse = await client.PostAsync(
                    requestUri: string.Empty, content: null);

                // Any status other than 200 falls through to the null return.
                if (httpRepsonse.StatusCode == HttpStatusCode.OK)
                {
                    string content = await httpRepsonse.Content
                        .ReadAsStringAsync();

                    // By default the serializer matches JSON names to the properties
                    // case-sensitively.
                    var response = JsonSerializer.Deserialize<LoginResponse>(
                        content,
                        new JsonSerializerOptions
                        {
                            IncludeFields = true
                        });

                    // The null check covers a body of the literal null, which deserializes to a
                    // null response.
                    _sessionId = response?.SessionId;

                    return response;
                }
            }
            catch (Exception e)
            {
                // Timeouts after 30 seconds and bad addresses also land here and end in a null
                // result.
                Logger.Error(e);
                Logger.ErrorException(@"Error in method LoginAsync", e);
            }

            return null;
        }

        public static async Task<LogoutResponse> LogoutAsync(string userName)
        {
            try
            {
                string url = $"{_url}/Logout";

                var client = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(30),
                    BaseAddress = new Uri(url)
                };

                // Logout sends no session header and leaves the stored session number unchanged.
                client.DefaultRequestHeaders.Add("userName", userName);

                HttpResponseMessage httpRepsonse = await client.PostAsync(
                    requestUri: string.Empty, content: null);

                if (httpRepsonse.StatusCode == HttpStatusCode.OK)
                {
                    string content = await httpRepsonse.Content
                        .ReadAsStringAsync();

                    return JsonSerializer.Deserialize<LogoutResponse>(
                        content,
                        new JsonSerializerOptions
                        {
                            IncludeFields = true
                        });
                }
            }
            catch (Exception)
            {
            }

            return null;
        }

        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
