/*
 * Text length limits of a LENGTH constraint, built by Constraint from its parameter array.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    public class LengthParameters
    {
        [JsonProperty("maxLength")]
        public long MaxLength { get; set; }
        [JsonProperty("minLength")]
        public long MinLength { get; set; }
    }
}
