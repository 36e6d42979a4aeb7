/*
 * Association definition: name and title from ObjectDefinition plus its source and target ends.
 */
using Newtonsoft.Json;
namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    public class ObjectAssociation : ObjectDefinition
    {
        [JsonProperty("source")]
        public AssociationDefinition Source { get; set; }
        [JsonProperty("target")]
        public AssociationDefinition Target { get; set; }
    }
}
