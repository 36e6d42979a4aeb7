/*
 * Base model giving derived types, such as PropertyDefinition, the JSON "url" field.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    public class UrlBase
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
