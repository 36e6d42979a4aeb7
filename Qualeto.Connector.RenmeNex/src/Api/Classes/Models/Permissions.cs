/*
 * Permission settings of a node: an inheritance flag and a locally set entry that names an
 * authority, a permission and its access status.
 */
using Newtonsoft.Json;
using System;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class Permissions
    {
        [JsonProperty("isInheritanceEnabled")]
        public Boolean IsInheritanceEnabled { get; set; }
        /// <summary>
        /// LocallySet holds one PermissionConfig, not a list.
        /// </summary>
        [JsonProperty("locallySet")]
        public PermissionConfig LocallySet { get; set; }
    }
    public class PermissionConfig
    {
        [JsonProperty("authorityId")]
        public string AuthorityId { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("accessStatus")]
        public string AccessStatus { get; set; }
    }
}
