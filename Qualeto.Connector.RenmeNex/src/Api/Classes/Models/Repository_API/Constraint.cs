/*
 * Property constraint: Newtonsoft.Json fills Type and the raw parameters array, then an
 * after-deserialization hook turns that array into a typed object in Parameters, chosen by Type.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Runtime.Serialization;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    public class Constraint
    {
        [JsonProperty("type")]
        public string Type { get; set; }
        [JsonProperty("parameters")]
        public object[] ParametersJson { get; set; }
        /// <summary>
        /// Set by ConvertParameters for LIST, LENGTH, MINMAX and REGEX; for any other Type the
        /// switch leaves it untouched.
        /// </summary>
        public object Parameters { get; set; }

        /// <summary>
        /// Runs after Newtonsoft.Json has set the properties, so Type and ParametersJson are
        /// already filled when the switch reads them.
        /// </summary>
        [OnDeserialized()]
        internal void ConvertParameters(StreamingContext context)
        {
            // Parameters are read by position. LIST needs at least one array element and the other
            // three types need two, since indexing past the end throws. A null Type matches no
            // case.
            switch (Type)
            {
                case "LIST":
                    // Only AllowedValues is filled; a first element that is not a JSON object
                    // leaves it null.
                    var list = new ListParameters
                    {
                        AllowedValues = (ParametersJson[0] as JObject)?.ToObject<AllowedValuesWrapper>()
                    };

                    Parameters = list;
                    break;

                case "LENGTH":
                    // Example: [{"maxLength":100},{"minLength":1}] gives MaxLength 100 and
                    // MinLength 1. An element that is not an object gives 0.
                    var length = new LengthParameters
                    {
                        MaxLength = (ParametersJson[0] as JObject)?.Value<long>("maxLength") ?? 0,
                        MinLength = (ParametersJson[1] as JObject)?.Value<long>("minLength") ?? 0
                    };

                    Parameters = length;
                    break;

                case "MINMAX":
                    // Bounds are read as decimal, and either one falls back to 0 when its element
                    // is not an object.
                    var minMax = new MinMaxParameters
                    {
                        MinValue = (ParametersJson[0] as JObject)?.Value<decimal>("minValue") ?? 0,
                        MaxValue = (ParametersJson[1] as JObject)?.Value<decimal>("maxValue") ?? 0
                    };

                    Parameters = minMax;
                    break;

                case "REGEX":
                    // RequiresMatch falls back to false and Expression to null when their elements
                    // are not objects.
                    var regex = new RegexParameters
                    {
                        RequiresMatch = (ParametersJson[0] as JObject)?.Value<bool>("requiresMatch") ?? false,
                        Expression = (ParametersJson[1] as JObject)?.Value<string>("expression") ?? null
                    };

                    Parameters = regex;
                    break;
            }
        }
    }
}
