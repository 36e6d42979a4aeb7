/*
 * Search details of a hit, holding its relevance score as an integer.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class Search
    {
        [JsonProperty("score")]
        public long Score { get; set; }
    }
}
