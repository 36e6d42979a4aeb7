using System.Collections.Generic;
using RestSharp;

namespace Qualeto.Connector.RenmeNex.Api.Interfaces
{
    /// <summary>
    /// Builds the requests of the repository API, carrying the ticket of the signed-in user.
    /// </summary>
    public interface IRequestWrapper
    {
        string Ticket { get; set; }

        IRestRequest CreateRequest(string resource, Method method, object body = null);

        IRestRequest CreateAuthRequest(string resource, Method method, List<KeyValuePair<string, string>> body = null);
    }
}
