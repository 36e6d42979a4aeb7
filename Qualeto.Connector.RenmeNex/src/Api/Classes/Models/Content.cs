/*
 * File content details of a search hit as the JSON sends them: encoding, three MIME type fields
 * and the size in bytes.
 */
using Newtonsoft.Json;
using System.Text;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class Content
    {
        [JsonProperty("encoding")]
        public string Encoding { get; set; }
        [JsonProperty("mimeTypeName")]
        public string MimeTypeName { get; set; }
        /// <summary>
        /// The key here is the all-lowercase mimetype, unlike mimeTypeName and mimeTypeGroup.
        /// </summary>
        [JsonProperty("mimetype")]
        public string MimeType { get; set; }
        [JsonProperty("mimeTypeGroup")]
        public string MimeTypeGroup { get; set; }
        [JsonProperty("sizeInBytes")]
        public long SizeInBytes { get; set; }
    }
}
