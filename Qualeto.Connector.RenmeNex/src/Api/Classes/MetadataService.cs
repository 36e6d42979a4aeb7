using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Qualeto.Connector.RenmeNex.Api.Classes;
using Qualeto.Connector.RenmeNex.Api.Classes.Models;
using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Qualeto.Connector.RenmeNex.Api.Resources;
using RestSharp;

namespace Qualeto.Connector.RenmeNex.Api.Classes
{
    /// <summary>
    /// Node metadata calls for one repository node, built on the shared lookup and transport of the
    /// base class.
    /// </summary>
    public class MetadataService : BaseNodeFunctions
    {
        /// <summary>
        /// Uses the default JSON response parser.
        /// </summary>
        public MetadataService(IConnection connection)
            : base(connection, new ResponseParser())
        {
        }

        /// <summary>
        /// Takes a parser so error and payload handling can be swapped out.
        /// </summary>
        public MetadataService(IConnection connection, IResponseParser parser)
            : base(connection, parser)
        {
        }

        /// <summary>
        /// Gets metadata about a file.
        /// </summary>
        /// <param name="name">Name of the file</param>
        /// <param name="type">Type of node (usually file or folder)</param>
        public async Task<NodeEntry> GetNodeMetadata(string name, NodeType type, CancellationToken token)
        {
            // Asks the lookup to include aspect names and properties, which a plain node lookup
            // may leave out; without them Properties and Aspects on the result stay empty.
            var param = new[] {
                "aspectNames",
                "properties"
            };
            var node = await FindNode(name, type, token, param);

            return node;
        }

        /// <summary>
        /// Updates the node properties
        /// </summary>
        /// <param name="nodeId">Id of the node to update</param>
        /// <param name="nodeName">The name of the node to update</param>
        /// <param name="properties">The properties to set.</param>
        public async Task<NodeEntry> UpdateNodeMetadata(string nodeId, string nodeName, Dictionary<string, string> properties, CancellationToken token)
        {
            // The name is set through NodeProperties, whose setter throws on characters that are
            // invalid in a file name, before any request is sent.
            var additionalProperties = new NodeProperties(properties)
            {
                Name = nodeName
            };
            // Sends a PUT to the file resource with name and properties as the JSON body and
            // returns the node as the service reports it after the update.
            var node = await HttpTransact<NodeEntry>(AlfrescoResources.GetFileResource(nodeId), Method.PUT, token, additionalProperties);

            return node;
        }

        /// <summary>
        /// Gets all types from the repository.
        /// </summary>
        public async Task<List<ClassEntry>> GetRepositoryTypes( CancellationToken token, string contentModelNameSpace = null, string rootDocumentType = null )
        {
            // The namespace is passed on to the resource builder and may be null to leave it
            // unfiltered.
            var list = await HttpTransact<RepositoryEntriesList>(AlfrescoResources.GetRepositoryTypesResource(contentModelNameSpace), Method.GET, token);
            // A null root type returns every type; otherwise only direct children of that type are
            // kept, so grandchildren drop out.
            if (rootDocumentType != null)
            {
                // Entries without a parent never match.
                var resultList = list.Where(x => x.Parent?.Name == rootDocumentType).ToList();

                return resultList;
            }

            return list;
        }

        /// <summary>
        /// Get a specific class from the repository.
        /// </summary>
        public async Task<ClassEntry> GetRepositoryType(CancellationToken token, string typeName, string contentModelNameSpace = null)
        {
            // Loads the whole type list and filters locally, so each call costs one full listing.
            var list = await GetRepositoryTypes(token, contentModelNameSpace);
            // Null when no type has exactly this name; the comparison is case-sensitive.
            return list.Where(d => d.Name == typeName).FirstOrDefault();
        }

        /// <summary>
        /// Gets a list of property definitions for a type.
        /// </summary>
        public async Task<List<PropertyDefinition>> GetProperties(string typeName, CancellationToken token)
        {
            // The response is read as a bare JSON array of definitions.
            var properties = await HttpTransact<List<PropertyDefinition>>(AlfrescoResources.GetTypePropertiesResource(typeName), Method.GET, token);

            return properties;
        }
    }
}
