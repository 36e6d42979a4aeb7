/*
 * Builds the relative resource paths that the RestClient appends to its base address. Node,
 * version and type identifiers are concatenated without encoding, while the two query builders
 * URL-encode their search text. Methods with an optional id fall back to the -my- alias.
 * LockResource, UnlockResource, GetTypePropertiesResource and GetFileContentResource return null
 * for a missing id instead.
 */
using Qualeto.Connector.RenmeNex.Api.Classes.Models;
using System;

namespace Qualeto.Connector.RenmeNex.Api.Resources
{
    public static class AlfrescoResources
    {
        public const string TicketResource = "/api/-default-/public/authentication/versions/1/tickets";

        /// <summary>
        /// -my- and -shared- are aliases the API resolves to the user's home folder and the shared
        /// folder.
        /// </summary>
        public const string UserRootFolder = "/api/-default-/public/alfresco/versions/1/nodes/-my-";

        public const string UserSharedFolder = "/api/-default-/public/alfresco/versions/1/nodes/-shared-";


        public static string GetVersionResource(string id)
        {
            var path = "/api/-default-/public/alfresco/versions/1/nodes/" + id + "/versions";

            return path;
        }


        /// <summary>
        /// Version paths nest under the node as nodes/{id}/versions/{versionId}; the methods below
        /// append /content or /revert to that path.
        /// </summary>
        public static string GetVersionIdResource(string id, string versionId)
        {
            var path = "/api/-default-/public/alfresco/versions/1/nodes/" + id + "/versions/" + versionId;

            return path;
        }


        public static string GetVersionContentResource(string id, string versionId)
        {
            var path = "/api/-default-/public/alfresco/versions/1/nodes/" + id + "/versions/" + versionId + "/content";

            return path;
        }

        public static string GetVersionRevertResource(string id, string versionId)
        {
            var path = "/api/-default-/public/alfresco/versions/1/nodes/" + id + "/versions/" + versionId + "/revert";

            return path;
        }

        /// <summary>
        /// Lists only folder children of the node, or of the user's home when id is blank, with up
        /// to 10000 items in one page.
        /// </summary>
        public static string GetFoldersResource(string id = null)
        {
            var path = string.IsNullOrWhiteSpace(id)
                ? "/api/-default-/public/alfresco/versions/1/nodes/-my-/children"
                : "/api/-default-/public/alfresco/versions/1/nodes/" + id + "/children";

            return path + "?where=(isFolder=true)&maxItems=10000";
        }

        /// <summary>
        /// The search text is URL encoded before it is appended.
        /// </summary>
        public static string GetQueryResource(string searchText)
        {
            var path = "/api/-default-/public/alfresco/versions/1/queries/nodes?term=" + Uri.EscapeDataString(searchText ?? string.Empty);

            return path;
        }

        /// <summary>
        /// Folder searches cm:folder; every other NodeType searches cm:content.
        /// </summary>
        public static string GetFindFileResource(string fileName, NodeType nodeType)
        {
            var isFolder = nodeType == NodeType.Folder ? "folder" : "content";
            var path = "/api/-default-/public//alfresco/versions/1/queries/nodes?term=" + Uri.EscapeDataString(fileName ?? string.Empty) + "&nodeType=cm:" +
                       isFolder;

            return path;
        }

        public static string GetSearchResource()
        {
            var path = "/api/-default-/public/search/versions/1/search";

            return path;
        }

        /// <summary>
        /// The flag is written with bool.ToString, so the query reads majorVersion=True or
        /// majorVersion=False.
        /// </summary>
        public static string GetFileUploadResource(string id = null, bool majorVersion = false)
        {
            var path = string.IsNullOrWhiteSpace(id)
                ? "/api/-default-/public/alfresco/versions/1/nodes/-my-/content"
                : "/api/-default-/public/alfresco/versions/1/nodes/" + id + "/content";

            return path + string.Format("?majorVersion={0}", majorVersion);
        }

        /// <summary>
        /// Uses IsNullOrEmpty, so a whitespace id is appended as is; null or empty gives the
        /// -my-/content path. Both variants ask for isLocked.
        /// </summary>
        public static string GetFileResource(string id = null)
        {
            var path = string.IsNullOrEmpty(id)
                ? "/api/-default-/public/alfresco/versions/1/nodes/-my-/content"
                : "/api/-default-/public/alfresco/versions/1/nodes/" + id;

            return path + "?include=isLocked";
        }

        public static string GetFileContentResource(string id = null)
        {
            if(string.IsNullOrEmpty(id))
                return null;

            var path = "/api/-default-/public/alfresco/versions/1/nodes/" + id + "/content";

            return path;
        }

        /// <summary>
        /// fields=aspectNames limits the returned node to its aspect list.
        /// </summary>
        public static string GetAspectsResource(string id = null)
        {
            var path = string.IsNullOrWhiteSpace(id)
                ? "/api/-default-/public/alfresco/versions/1/nodes/-my-"
                : "/api/-default-/public/alfresco/versions/1/nodes/" + id;

            return path + "?fields=aspectNames";
        }

        /// <summary>
        /// These class paths live under /service rather than /api; nsp restricts the list to one
        /// model namespace prefix.
        /// </summary>
        public static string GetRepositoryTypesResource(string modelNamespace = null)
        {
            var path = string.IsNullOrWhiteSpace(modelNamespace)
                ? "/service/api/classes"
                : "/service/api/classes?nsp=" + modelNamespace;

            return path;
        }

        /// <summary>
        /// Colons become underscores, e.g. cm:content gives
        /// /service/api/classes/cm_content/properties.
        /// </summary>
        public static string GetTypePropertiesResource(string typeName)
        {
            var path = string.IsNullOrWhiteSpace(typeName)
                ? null
                : "/service/api/classes/" + typeName.Replace(':', '_') + "/properties";

            return path;
        }

        /// <summary>
        /// The path also requests isLocked in the response.
        /// </summary>
        public static string LockResource(string id)
        {
            var path = string.IsNullOrWhiteSpace(id)
                ? null
                : "/api/-default-/public/alfresco/versions/1/nodes/" + id + "/lock?include=isLocked";

            return path;
        }

        public static string UnlockResource(string id)
        {
            var path = string.IsNullOrWhiteSpace(id)
                ? null
                : "/api/-default-/public/alfresco/versions/1/nodes/" + id + "/unlock";

            return path;
        }
    }
}
