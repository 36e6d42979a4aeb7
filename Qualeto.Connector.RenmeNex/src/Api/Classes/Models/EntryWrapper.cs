/*
 * Wraps a single Entry under the JSON key entry.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class EntryWrapper
    {
        [JsonProperty("entry")]
        public Entry Entry { get; set; }
    }
}
