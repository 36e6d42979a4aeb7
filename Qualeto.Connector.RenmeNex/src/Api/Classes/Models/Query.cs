/*
 * Search query text together with the language it is written in.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class Query
    {
        [JsonProperty("query")]
        public string QueryText { get; set; }

        [JsonProperty("language")]
        public string Language { get; set; }
    }
}
