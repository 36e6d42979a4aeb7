/*
 * Named and titled item from the type model, such as a parent type or a default aspect; it extends
 * UrlBase.
 */
using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class ObjectDefinition : UrlBase
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
