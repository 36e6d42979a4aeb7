/*
 * Outer object of an error response body; ResponseParser reads the error field from it.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class ApiErrorWrapper
    {
        [JsonProperty("error")]
        public ApiError Error { get; set; }
    }
}
