/*
 * Search request body: the query plus the names of extra fields to include.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class QueryWrapper
    {
        [JsonProperty("query")]
        public Query Query { get; set; }

        [JsonProperty("include")]
        public string[] Include { get; set; }
    }
}
