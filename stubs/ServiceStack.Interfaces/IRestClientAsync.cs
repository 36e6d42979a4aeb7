// Stand-in for ServiceStack.Interfaces' IRestClientAsync (ServiceStack is not served).
// Here it is the asynchronous GET the client stand-in (JsonHttpClient) offers: the reply of a URL read as TResponse.
using System.Threading.Tasks;

namespace ServiceStack
{
    public interface IRestClientAsync
    {
        Task<TResponse> GetAsync<TResponse>(string relativeOrAbsoluteUrl);
    }
}
