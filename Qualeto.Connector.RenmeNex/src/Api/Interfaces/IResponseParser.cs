using RestSharp;

namespace Qualeto.Connector.RenmeNex.Api.Interfaces
{
    /// <summary>
    /// Reads a response into a typed payload.
    /// </summary>
    public interface IResponseParser
    {
        T ParseResponse<T>(IRestResponse response);
    }
}
