/*
 * One end of an association: the class at that end, whether it is required, and whether many are
 * allowed.
 */
using Newtonsoft.Json;
using System;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    public class AssociationDefinition
    {
        [JsonProperty("class")]
        public string Class { get; set; }
        [JsonProperty("mandatory")]
        public Boolean IsMandatory { get; set; }
        [JsonProperty("many")]
        public Boolean HasMany { get; set; }
    }
}
