/*
 * Node returned by a create call, with its aspect names typed as strings.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class CreatedNode : NodeEntry
    {
        [JsonProperty("aspectNames")]
        public IEnumerable<string> AspectNames { get; set; }
    }
}
