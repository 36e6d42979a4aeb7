/*
 * Numeric bounds of a MINMAX constraint, held as decimal and built by Constraint.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    public class MinMaxParameters
    {
        [JsonProperty("minValue")]
        public decimal MinValue { get; set; }
        [JsonProperty("maxValue")]
        public decimal MaxValue { get; set; }
    }
}
