/*
 * Allowed values of a LIST constraint, read from the allowedValues array.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    public class AllowedValuesWrapper
    {
        [JsonProperty("allowedValues")]
        public string[] Values { get; set; }
    }
}
