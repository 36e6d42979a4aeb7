// Stand-in for ServiceStack.JsonHttpClient (ServiceStack's client is not served).
// Here it sends request DTOs to ServiceStack's predefined routes /json/reply/<TypeName> through HttpClient
// (GET with the DTO as query string, POST with the DTO as JSON), keeps cookies between calls, and reads
// JSON replies with the served ServiceStack.Text; an error status becomes a WebServiceException. Timeout, when set,
// bounds each call (HttpClient's 100 seconds while unset); without a base address only absolute URLs can be called.
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using ServiceStack.Text;

namespace ServiceStack
{
    public class JsonHttpClient : IRestClientAsync, IDisposable
    {
        private HttpClient _httpClient;

        public JsonHttpClient(string baseUri)
        {
            BaseUri = baseUri;
            CookieContainer = new CookieContainer();
        }

        public string BaseUri { get; set; }

        public CookieContainer CookieContainer { get; set; }

        public Action<HttpRequestMessage> RequestFilter { get; set; }

        public TimeSpan? Timeout { get; set; }

        public HttpClient GetHttpClient()
        {
            if (_httpClient == null)
            {
                var handler = new HttpClientHandler { CookieContainer = CookieContainer, UseCookies = true };
                _httpClient = new HttpClient(handler);
                if (!string.IsNullOrEmpty(BaseUri))
                {
                    _httpClient.BaseAddress = new Uri(BaseUri.TrimEnd('/') + "/");
                }
            }

            if (Timeout.HasValue && _httpClient.Timeout != Timeout.Value)
            {
                _httpClient.Timeout = Timeout.Value;
            }

            return _httpClient;
        }

        public Task<TResponse> GetAsync<TResponse>(string relativeOrAbsoluteUrl)
        {
            return SendAsync<TResponse>(HttpMethod.Get, relativeOrAbsoluteUrl, null);
        }

        public Task<TResponse> GetAsync<TResponse>(object requestDto)
        {
            return SendAsync<TResponse>(HttpMethod.Get, requestDto.ToGetUrl(), null);
        }

        public Task<TResponse> PostAsync<TResponse>(object requestDto)
        {
            // Always posts to the predefined /json/reply route, whereas the real client uses the
            // DTO's [Route] attribute when it has one.
            return SendAsync<TResponse>(HttpMethod.Post, requestDto.ToReplyUrl(), requestDto);
        }

        public Task<string> SendAsync(object requestDto)
        {
            return PostAsync<string>(requestDto);
        }

        public void Post(object requestDto)
        {
            PostAsync<string>(requestDto).GetAwaiter().GetResult();
        }

        private async Task<TResponse> SendAsync<TResponse>(HttpMethod method, string url, object body)
        {
            var request = new HttpRequestMessage(method, url.TrimStart('/'));
            request.Headers.Accept.ParseAdd("application/json");
            if (body != null)
            {
                request.Content = new StringContent(JsonSerializer.SerializeToString(body, body.GetType()), Encoding.UTF8, "application/json");
            }

            RequestFilter?.Invoke(request);

            using (HttpResponseMessage response = await GetHttpClient().SendAsync(request).ConfigureAwait(false))
            {
                string text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    // The exception carries only the status and the raw body, whereas the real
                    // client also parses the body's ResponseStatus into it.
                    throw new WebServiceException(response.ReasonPhrase)
                    {
                        StatusCode = (int)response.StatusCode,
                        StatusDescription = response.ReasonPhrase,
                        ResponseBody = text
                    };
                }

                if (typeof(TResponse) == typeof(string))
                {
                    return (TResponse)(object)text;
                }

                return string.IsNullOrEmpty(text) ? default(TResponse) : JsonSerializer.DeserializeFromString<TResponse>(text);
            }
        }

        public void Dispose()
        {
            _httpClient?.Dispose();
        }
    }
}
