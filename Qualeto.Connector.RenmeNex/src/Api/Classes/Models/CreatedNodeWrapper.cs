/*
 * Wraps a created node under the JSON key entry, as responses send it.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class CreatedNodeWrapper
    {
        [JsonProperty("entry")]
        public CreatedNode CreatedNode { get; set; }
    }
}
