/*
 * Type or aspect definition from the repository model. It holds flags, the parent, and maps keyed
 * by name of default aspects, properties, associations and child associations.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API
{
    public class ClassEntry
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("isAspect")]
        public bool IsAspect { get; set; }
        [JsonProperty("isContainer")]
        public bool IsContainer { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// GetRepositoryTypes filters on Parent?.Name, so an entry with a null Parent is dropped
        /// whenever a root type is given.
        /// </summary>
        [JsonProperty("parent")]
        public ObjectDefinition Parent { get; set; }
        [JsonProperty("defaultAspects")]
        public Dictionary<string, ObjectDefinition> DefaultAspects { get; set; }
        [JsonProperty("properties")]
        public Dictionary<string, PropertyDefinition> Properties { get; set; }
        [JsonProperty("associations")]
        public Dictionary<string, ObjectAssociation> Associations { get; set; }
        /// <summary>
        /// The JSON key is the all-lowercase childassociations.
        /// </summary>
        [JsonProperty("childassociations")]
        public Dictionary<string, ObjectAssociation> ChildAssociations { get; set; }
    }
}
