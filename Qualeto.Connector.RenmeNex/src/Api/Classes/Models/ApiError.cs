/*
 * Holds the error object from a failed API response; ResponseParser reads it out of the JSON and
 * passes it to the exception it throws.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class ApiError
    {
        [JsonProperty("errorKey")]
        public string ErrorKey { get; set; }
        [JsonProperty("statusCode")]
        public int StatusCode { get; set; }
        /// <summary>
        /// The JSON key briefSummary maps to Summary, so the C# name differs from the key that is
        /// sent.
        /// </summary>
        [JsonProperty("briefSummary")]
        public string Summary { get; set; }
        [JsonProperty("stackTrace")]
        public string StackTrace { get; set; }
        [JsonProperty("descriptionURL")]
        public string DescriptionUrl { get; set; }
    }
}
