/*
 * Reads and creates repository folders by walking a path of folder names one level at a time. Each
 * step lists a parent's children and picks the child whose name matches, ignoring case. The next
 * step then lists that child by its id, so only the first segment is looked up by name through
 * FindId. FindFolderId resolves a path to an id without changing anything. CreateFolders creates
 * missing levels through CreateFolder, which falls back to finding the existing folder when
 * creation conflicts.
 */
using Qualeto.Connector.RenmeNex.Api.Classes.Exceptions;
using Qualeto.Connector.RenmeNex.Api.Classes.Models;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Qualeto.Connector.RenmeNex.Api.Resources;
using RestSharp;
using System;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Qualeto.Connector.RenmeNex.Api.Classes
{
    public class FolderService : BaseNodeFunctions
    {
        public FolderService(IConnection connection) : base(connection, new ResponseParser())
        {
        }
        public FolderService(IConnection connection, IResponseParser parser) : base(connection, parser)
        {
        }
        public async Task<NodeEntryWrapper<NodeEntry>> GetUserRootFolder(CancellationToken token = default)
        {
            CheckConnection();

            var folder = await HttpTransact<NodeEntryWrapper<NodeEntry>>("/api/-default-/public/alfresco/versions/1/nodes/-my-", Method.GET, token);

            return folder;
        }
        /// <summary>
        /// When nodeId is empty and nodeName is set, the folder is found by name with no parent
        /// restriction, and a failed lookup becomes an empty id. When nodeId is given, nodeName is
        /// ignored.
        /// </summary>
        public async Task<EntriesListWrapper<NodeEntryWrapper<NodeEntry>>> GetFolders(string nodeName, CancellationToken token,
            string nodeId = null)
        {
            CheckConnection();

            if (!string.IsNullOrEmpty(nodeName) && string.IsNullOrEmpty(nodeId))
                nodeId = await FindId(nodeName, NodeType.Folder, token) ?? string.Empty;

            var folders =
                await
                    HttpTransact<EntriesListWrapper<NodeEntryWrapper<NodeEntry>>>(
                        AlfrescoResources.GetFoldersResource(nodeId), Method.GET, token);

            return folders;
        }
        public async Task<EntriesListWrapper<NodeEntryWrapper<NodeEntry>>> GetFolders(NodeEntry node, CancellationToken token)
        {
            CheckConnection();

            // A null node id is sent as an empty string.
            var folders = await HttpTransact<EntriesListWrapper<NodeEntryWrapper<NodeEntry>>>(AlfrescoResources.GetFoldersResource(node.Id ?? string.Empty), Method.GET, token);

            return folders;
        }
        public async Task<EntriesListWrapper<NodeEntryWrapper<NodeEntry>>> GetFoldersById(string id, CancellationToken token = default)
        {
            CheckConnection();

            var folders = await HttpTransact<EntriesListWrapper<NodeEntryWrapper<NodeEntry>>>(AlfrescoResources.GetFoldersResource(id), Method.GET, token);

            return folders;
        }
        public async Task<NodeEntry> GetFolder(string nodeName, string folderName, CancellationToken token,
            string id = null)
        {
            CheckConnection();

            var folders = await GetFolders(nodeName, token, id);

            // SingleOrDefault returns null when no child matches and throws when two do, such as
            // "Docs" and "docs".
            var folder = folders.List.Entries.SingleOrDefault(n => n.NodeEntry.Name.Equals(folderName, StringComparison.InvariantCultureIgnoreCase))?.NodeEntry;

            return folder;
        }
        public async Task<NodeEntry> GetFolder(NodeEntry node, string folderName, CancellationToken token)
        {
            CheckConnection();

            var folders = await GetFolders(node, token);

            var folder = folders.List.Entries.SingleOrDefault(n => n.NodeEntry.Name.Equals(folderName, StringComparison.InvariantCultureIgnoreCase))?.NodeEntry;

            return folder;
        }
        public async Task<NodeEntry> GetFolderById(string nodeId, string folderName, CancellationToken token)
        {
            CheckConnection();

            var folders = await GetFoldersById(nodeId, token);

            var folder = folders.List.Entries.SingleOrDefault(n => n.NodeEntry.Name.Equals(folderName, StringComparison.InvariantCultureIgnoreCase))?.NodeEntry;

            return folder;
        }
        /// <summary>
        /// For ["Sites","A","B"], step one lists the children of Sites, found by name, and takes or
        /// creates A. Step two lists A's children by A's id and takes or creates B. The last folder
        /// reached, B here, is returned.
        /// </summary>
        public async Task<NodeEntry> CreateFolders(string[] folders, CancellationToken token)
        {
            CheckConnection();

            // The first segment is a starting folder name, never created itself.
            string currentParent = folders[0];

            string subFolderId = "";

            // A single segment returns the user's root folder, not the folder that segment names.
            if (folders.Length == 1)
                return (await GetUserRootFolder(token)).NodeEntry;

            NodeEntry subFolder = null;
       
           for (int index = 1; index < folders.Length; index++)
            {
                // On cancellation the loop stops and returns the last folder reached, which is
                // null if no step ran.
                if (token.IsCancellationRequested)
                {
                    break;
                }

                subFolder = await GetFolder(currentParent, folders[index], token, subFolder?.Id);

                if (subFolder != null)
                {
                    currentParent = subFolder.Name;

                    subFolderId = subFolder.Id;
                }
                else
                {
                    // If the first segment under the start is missing, the start folder's id is
                    // resolved first, so the folder is created under it.
                    if (string.IsNullOrEmpty(subFolderId))
                        subFolderId = await FindId(currentParent, NodeType.Folder, token) ?? string.Empty;

                    subFolder = await CreateFolder(folders[index], subFolderId, token);

                    // A null from CreateFolder stops the walk, and the method returns null.
                    if (subFolder == null)
                        break;

                    subFolderId = subFolder.Id;

                    currentParent = subFolder.Name;
                }
            }

            return subFolder;
        }
        /// <summary>
        /// Creates a folder under parentId, or returns the existing folder when the name is already
        /// taken. A 409 Conflict is absorbed, and any other HTTP error is thrown to the caller.
        /// </summary>
        public async Task<NodeEntry> CreateFolder(string name, string parentId, CancellationToken token)
        {
            CheckConnection();

            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentNullException(nameof(name));

            var nodeProperties = new NodeProperties
            {
                Name = name,
                NodeType = "cm:folder"
            };

            CreatedNodeWrapper node;

            try
            {
                node =
                    await HttpTransact<CreatedNodeWrapper>(AlfrescoResources.GetFoldersResource(parentId), Method.POST, token, nodeProperties);
            }
            catch (RenmeNexHttpException ex) when (ex.StatusCode == HttpStatusCode.Conflict)
            {
                node = null;
            }

            // Also covers a response without a created node. A folder beyond the first page of
            // children is found by a search under the parent.
            if (node?.CreatedNode == null)
                return await GetFolderById(parentId, name, token) ?? await FindNode(name, NodeType.Folder, token, null, parentId);

            return node.CreatedNode;
        }
        public async Task<NodeEntryWrapper<NodeEntry>> GetUserSharedFolder(CancellationToken token = default)
        {
            CheckConnection();

            var folder = await HttpTransact<NodeEntryWrapper<NodeEntry>>("/api/-default-/public/alfresco/versions/1/nodes/-shared-", Method.GET, token);

            return folder;
        }

        /// <summary>
        /// Walks the path like CreateFolders but never creates anything. It returns string.Empty as
        /// soon as a level is missing, so callers can tell a missing path apart from a found id.
        /// </summary>
        public async Task<string> FindFolderId(string[] folders, CancellationToken token = default)
        {
            string currentParent = folders[0];
            NodeEntry subFolder = null;

            // A single segment returns the id of that folder.
            if (folders.Length == 1)
                return await FindId(currentParent, NodeType.Folder, token);

            for (int index = 1; index < folders.Length; index++)
            {
                if (token.IsCancellationRequested)
                {
                    break;
                }

                // The first step lists the start folder by name; every later step passes the
                // previous child's id, so folders that share a name elsewhere are not confused.
                subFolder = await GetFolder(currentParent, folders[index], token, subFolder?.Id);

                if (subFolder == null)
                    return string.Empty;

                currentParent = subFolder.Name;
            }

            // This is null only when cancellation stopped the loop before its first step.
            return subFolder?.Id;
        }
    }
}
