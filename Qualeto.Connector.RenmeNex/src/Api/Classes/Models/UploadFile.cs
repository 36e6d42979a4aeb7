/*
 * Upload request body: node properties with an added title.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class UploadFile : NodeProperties
    {
        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
