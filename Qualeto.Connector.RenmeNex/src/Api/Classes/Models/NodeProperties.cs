/*
 * Request body for creating or updating a node: a checked name, a node type and a string-to-string
 * property map, serialized by Newtonsoft.Json.
 */
using Qualeto.Connector.RenmeNex.Api.Classes.Exceptions;
using Qualeto.Connector.RenmeNex.Properties;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class NodeProperties
    {
        private string _name;

        [JsonProperty("name")]
        public string Name
        {
            get { return _name; }
            set 
            {
                // Any character from Path.GetInvalidFileNameChars throws, so "a/b" fails here
                // before a request is built. That character set depends on the platform.
                if (value.IndexOfAny(Path.GetInvalidFileNameChars()) != -1)
                    throw new RenmeNexPropertyException("Name", RenmeNex.Properties.Resources.IllegalFileName + " *\"<>\\/?:| " + RenmeNex.Properties.Resources.OrEndsIn + "\".\".");

                _name = value;
            }
        }

        [JsonProperty("nodeType")]
        public string NodeType { get; set; }

        [JsonProperty("properties")]
        public Dictionary<string, string> Properties { get; set; }
        /// <summary>
        /// Stores the caller's dictionary reference as it is. UpdateNodeMetadata builds the body
        /// this way and then sets Name.
        /// </summary>
        public NodeProperties(Dictionary<string, string> properties)
        {
            Properties = properties;
        }
        public NodeProperties() { }
    }
}
