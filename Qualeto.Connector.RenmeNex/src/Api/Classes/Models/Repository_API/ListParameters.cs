/*
 * Parameters of a LIST constraint; Constraint's conversion sets only AllowedValues on it.
 */
using Newtonsoft.Json;
using System;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    public class ListParameters
    {
        [JsonProperty("allowedValues")]
        public AllowedValuesWrapper AllowedValues { get; set; }
        [JsonProperty("sorted")]
        public Boolean Sorted { get; set; }
        [JsonProperty("caseSensitive")]
        public Boolean CaseSensitive { get; set; }
    }
}
