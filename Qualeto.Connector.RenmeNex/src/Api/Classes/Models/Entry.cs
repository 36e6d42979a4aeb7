/*
 * Basic node record as the JSON sends it: the id from IdBase, creation and change times with their
 * users, and the name, type and parent id.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class Entry : IdBase
    {
        /// <summary>
        /// Timestamps stay as raw strings, and no date parsing happens in this model.
        /// </summary>
        [JsonProperty("createdAt")]
        public string CreatedAt { get; set; }

        /// <summary>
        /// IsFolder and IsFile come from separate JSON flags, so each one is read exactly as sent.
        /// </summary>
        [JsonProperty("isFolder")]
        public bool IsFolder { get; set; }

        [JsonProperty("isFile")]
        public bool IsFile { get; set; }

        [JsonProperty("createdByUser")]
        public ByUser CreatedByUser { get; set; }

        [JsonProperty("modifiedAt")]
        public string ModifiedAt { get; set; }

        [JsonProperty("modifiedByUser")]
        public ByUser ModifiedByUser { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("nodeType")]
        public string NodeType { get; set; }

        [JsonProperty("parentId")]
        public string ParentId { get; set; }
    }
}
