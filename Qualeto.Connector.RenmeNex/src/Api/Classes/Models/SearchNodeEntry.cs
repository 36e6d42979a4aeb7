/*
 * Search hit: a full node plus its content details, location and search score.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class SearchNodeEntry : NodeEntry
    {
        [JsonProperty("content")]
        public Content Content { get; set; }
        [JsonProperty("location")]
        public string Location { get; set; }
        [JsonProperty("search")]
        public Search Search { get; set; }
    }
}
