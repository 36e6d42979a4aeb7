/*
 * User reference inside node JSON: the inherited id plus a display name.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class ByUser : IdBase
    {
        [JsonProperty("displayName")]
        public string DisplayName { get; set; }
    }
}
