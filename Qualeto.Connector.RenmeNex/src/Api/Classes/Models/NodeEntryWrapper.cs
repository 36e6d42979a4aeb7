/*
 * Generic wrapper that holds one node of type T under the JSON key entry.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class NodeEntryWrapper<T>
    {
        [JsonProperty("entry")]
        public T NodeEntry { get; set; }
    }
}
