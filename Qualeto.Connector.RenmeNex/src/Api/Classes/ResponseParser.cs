/*
 * Turns a RestSharp response into a typed result or an exception. A successful body is
 * deserialized to T, and a failure throws with either the transport error message or the parsed
 * API error.
 */
using Qualeto.Connector.RenmeNex.Api.Classes.Exceptions;
using Qualeto.Connector.RenmeNex.Api.Classes.Models;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Newtonsoft.Json;
using RestSharp;

namespace Qualeto.Connector.RenmeNex.Api.Classes
{
    public class ResponseParser : IResponseParser
    {
        public T ParseResponse<T>(IRestResponse response)
        {
            if ( response.IsSuccessful)
                return JsonConvert.DeserializeObject<T>(response.Content);
            else if ( string.IsNullOrWhiteSpace(response.Content))
            {
                // With an empty or whitespace body, only RestSharp's ErrorMessage is left to
                // report.
                throw new RenmeNexException(response.ErrorMessage);
            }
            else
            {
                // A failure with a body is read as an ApiErrorWrapper, and its inner error goes
                // into the thrown exception.
                var result = JsonConvert.DeserializeObject<ApiErrorWrapper>(response.Content);
                throw new RenmeNexApiException(result.Error);
            }
        }
    }
}
