/*
 * Paging data of a list response, kept as sent; nothing in this model computes or checks the
 * numbers.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class Pagination
    {
        [JsonProperty("count")]
        public int Count { get; set; }

        /// <summary>
        /// HasMoreItems is only read from the JSON, so any next-page request has to check it.
        /// </summary>
        [JsonProperty("hasMoreItems")]
        public bool HasMoreItems { get; set; }

        [JsonProperty("maxItems")]
        public int MaxItems { get; set; }

        [JsonProperty("skipCount")]
        public int SkipCount { get; set; }

        [JsonProperty("totalItems")]
        public int TotalItems { get; set; }
    }
}
