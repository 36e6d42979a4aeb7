/*
 * Outer object of a list response; it holds the page under the key list.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class EntriesListWrapper<T>
    {
        [JsonProperty("list")]
        public EntriesList<T> List { get; set; }
    }
}
