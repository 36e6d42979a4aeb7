/*
 * Full node record: the same fields as Entry plus lock state, free-form properties and aspect
 * names. Metadata reads and updates return it, and the created-node and search-hit models extend
 * it.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class NodeEntry : IdBase
    {
        [JsonProperty("createdAt")]
        public string CreatedAt { get; set; }

        [JsonProperty("isFolder")]
        public bool IsFolder { get; set; }

        [JsonProperty("isFile")]
        public bool IsFile { get; set; }

        [JsonProperty("isLocked")]
        public bool IsLocked { get; set; }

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

        /// <summary>
        /// Properties and Aspects are dynamic, so their shape is whatever the JSON holds, and
        /// member access on them is checked only at run time.
        /// </summary>
        [JsonProperty("properties")]
        public dynamic Properties { get; set; }

        [JsonProperty("aspectNames")]
        public dynamic Aspects { get; set; }
    }
}
