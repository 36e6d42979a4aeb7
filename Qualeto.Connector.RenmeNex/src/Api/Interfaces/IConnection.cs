using RestSharp;

namespace Qualeto.Connector.RenmeNex.Api.Interfaces
{
    /// <summary>
    /// A connection to the repository: its REST client, request builder and response parser.
    /// </summary>
    public interface IConnection
    {
        RestClient Client { get; }

        IRequestWrapper RequestWrapper { get; set; }

        IResponseParser Parser { get; set; }

        string BaseAddress { get; }

        bool IsConnected { get; }
    }
}
