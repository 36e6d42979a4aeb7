/*
 * Base for models that carry a string id under the JSON key id.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class IdBase
    {
        [JsonProperty("id")]
        public string Id { get; set; }
    }
}
