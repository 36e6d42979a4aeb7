/*
 * One page of a list response: its paging data plus that page's entries of type T.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class EntriesList<T>
    {
        [JsonProperty("pagination")]
        public Pagination Pagination { get; set; }

        [JsonProperty("entries")]
        public IEnumerable<T> Entries { get; set; }
    }
}
