/*
 * Shared base for classes that call the repository's REST API through an IConnection and
 * IResponseParser passed in by the subclass. FindNode builds a CMIS query for a name and posts it
 * through HttpTransact to the search endpoint. It then reduces the hits to at most one node, and
 * FindId returns just that node's Id. HttpTransact is the single send path: it parses 200 and 201
 * bodies, refreshes the login and resends on 401, and turns other statuses into
 * RenmeNexHttpException with text from GetError. Dispose deletes the server ticket when one is
 * held.
 */
using Qualeto.Connector.RenmeNex.Api.Classes.Exceptions;
using Qualeto.Connector.RenmeNex.Api.Classes.Models;
using Qualeto.Connector.RenmeNex.Api.Classes.Models.Repository_API;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Qualeto.Connector.RenmeNex.Api.Resources;
using Qualeto.Connector.RenmeNex.Properties;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace Qualeto.Connector.RenmeNex.Api.Classes
{
    public abstract class BaseNodeFunctions : IDisposable
    {
        /// <summary>
        /// Declared as a constant so 422 can serve as a case label in HttpTransact's switch.
        /// </summary>
        private const HttpStatusCode UnprocessableEntity = (HttpStatusCode) 422;

        public IConnection Connection { get; set; }
        public IResponseParser ResponseParser { get; set; }


        protected BaseNodeFunctions(IConnection connection, IResponseParser parser)
        {
            this.Connection = connection;
            this.ResponseParser = parser;
        }


        /// <summary>
        /// Resolves a name to a node id, or null when nothing matches; more than one match throws,
        /// as in FindNode.
        /// </summary>
        protected async Task<string> FindId(string name, NodeType type, CancellationToken token,
            string parent = null)
        {
            CheckConnection();

            var node = await this.FindNode(name, type, token, null, parent);
            return node?.Id;
        }


        /// <summary>
        /// Searches for nodes of the given type whose cmis:name equals name exactly. When parent is
        /// given, the hits are filtered by ParentId in memory after the search. The method returns
        /// null on no match and throws RenmeNexException on more than one, so names must be unique
        /// within the chosen scope. include passes extra fields for the search to return.
        /// </summary>
        protected async Task<NodeEntry> FindNode(string name, NodeType type, CancellationToken token,
            string[] include = null, string parent = null)
        {
            CheckConnection();

            // Backslashes are doubled before quotes are escaped; in the reverse order the
            // backslash added before each quote would be doubled too. Example: O'Brien becomes
            // O\'Brien.
            if(name.Contains("\\"))
                name = name.Replace("\\", "\\\\");

            if(name.Contains("'"))
                name = name.Replace("'", "\\'");

            // The enum name is lower-cased into the CMIS type, e.g. NodeType.Folder gives select *
            // from cmis:folder.
            var cmis = "select * from cmis:" + type.ToString().ToLower() + " WHERE cmis:name = '" + name + "'";

            var query = new Query
            {
                Language = "cmis",
                QueryText = cmis
            };

            var queryWrapper = new QueryWrapper {Query = query};

            if(include != null && include.Length > 0)
            {
                queryWrapper.Include = include;
            }

            var entriesListWrapper =
                await HttpTransact<EntriesListWrapper<NodeEntryWrapper<SearchNodeEntry>>>(
                    AlfrescoResources.GetSearchResource(), Method.POST, token, queryWrapper);


            if(parent != null)
            {
                var filteredList = entriesListWrapper.List.Entries
                    .Where(x => x.NodeEntry.ParentId == parent).Select(x => x);

                // Counted first so a duplicate raises the connector's own exception rather than
                // the InvalidOperationException that SingleOrDefault would throw.
                if(filteredList.Count() > 1)
                    throw new RenmeNexException(Properties.Resources.QueryReturnedMultipleResults);

                var node = filteredList.SingleOrDefault();
                return node?.NodeEntry;
            }
            else
            {
                if(entriesListWrapper.List.Entries.Count() > 1)
                    throw new RenmeNexException(Properties.Resources.QueryReturnedMultipleResults);

                var node = entriesListWrapper.List.Entries.SingleOrDefault();
                return node?.NodeEntry;
            }
            
        }


        protected void CheckConnection()
        {
            if(!this.Connection.IsConnected)
                throw new RenmeNexException(Properties.Resources.NotConnected);
        }


        /// <summary>
        /// Sends one request and parses OK or Created bodies into T. Other statuses throw
        /// RenmeNexHttpException, except 401.
        /// </summary>
        protected async Task<T> HttpTransact<T>(string resource, Method method, CancellationToken token, 
            object body = null, int retryCount = 0)
        {
            var request = Connection.RequestWrapper.CreateRequest(resource, method, body);
            var response = await Connection.Client.ExecuteAsync(request, token);

            switch(response.StatusCode)
            {
                case HttpStatusCode.OK:
                case HttpStatusCode.Created:

                    T responseObject = ResponseParser.ParseResponse<T>(response);

                    return responseObject;

                // Each 401 refreshes the login, waits 10 ms and resends with the count raised.
                // Starting from 0, a fourth consecutive 401 brings retryCount to 4 and throws, so
                // at most four requests go out. The cast requires Connection to be the concrete
                // Connection class; any other IConnection causes an InvalidCastException here.
                case HttpStatusCode.Unauthorized:
                    retryCount++;
                    await ((Connection) this.Connection).RefreshConnection(token);
                    Thread.Sleep(10);

                    if(retryCount < 4)
                    {
                        return await HttpTransact<T>(resource, method, token, body, retryCount);
                    }
                    else
                    {
                        throw new RenmeNexHttpException(Properties.Resources.Unauthorized, response.StatusCode);
                    }
                case HttpStatusCode.NotFound:
                    throw new RenmeNexHttpException(GetError(response,"Not Found."), response.StatusCode);
                case HttpStatusCode.Forbidden:
                    throw new RenmeNexHttpException(GetError(response, "FORBIDDEN"), response.StatusCode);
                case HttpStatusCode.BadRequest:
                    throw new RenmeNexHttpException(GetError(response,"Bad Request."), response.StatusCode);
                case HttpStatusCode.InternalServerError:
                    throw new RenmeNexHttpException(GetError(response,"Internal Server Error."), response.StatusCode);
                case UnprocessableEntity:
                    throw new RenmeNexHttpException(GetError(response, "Unprocessable."), response.StatusCode);
                case HttpStatusCode.Conflict:
                    throw new RenmeNexHttpException(GetError(response,"Conflict Error"), response.StatusCode);
                // Any other status, including the zero RestSharp reports when no response arrived,
                // appends ErrorMessage when it has text, else the NoFurtherInformationIsAvailable
                // text.
                default:
                    if(string.IsNullOrWhiteSpace(response.ErrorMessage))
                        throw new RenmeNexHttpException(Properties.Resources.ServerReturnedStatusCode + response.StatusCode +
                                                          Properties.Resources.NoFurtherInformationIsAvailable, response.StatusCode);
                    throw new RenmeNexHttpException(Properties.Resources.ServerReturnedStatusCode + response.StatusCode +
                                                      response.ErrorMessage, response.StatusCode);
            }
        }

        /// <summary>
        /// Builds error text in this order: the summary from a JSON error body after prefix, the
        /// raw body if that JSON fails to deserialize, prefix plus ErrorMessage, then prefix plus
        /// the NoFurtherInformationIsAvailable text. A body counts as an API error only when it
        /// contains both "error" and "errorKey".
        /// </summary>
        protected static string GetError(IRestResponse response, string prefix)
        {
            if(response.Content.Contains("error") && response.Content.Contains("errorKey"))
                try
                {
                    var errorWrapper = JsonConvert.DeserializeObject<ApiErrorWrapper>(response.Content);

                    return prefix + " " + errorWrapper.Error.Summary;
                }
                catch
                {
                    return response.Content;
                }

            var e = GetError(response.Content, prefix);
            if (!string.IsNullOrWhiteSpace(e))
                return e;
            else if(!string.IsNullOrWhiteSpace(response.ErrorMessage))
                return prefix + " " + response.ErrorMessage;
            else return prefix + Properties.Resources.NoFurtherInformationIsAvailable;
        }

        /// <summary>
        /// Applies the same JSON check to raw content, but returns an empty string instead of a
        /// fallback when the content is blank or lacks the markers, so callers test the result with
        /// IsNullOrWhiteSpace.
        /// </summary>
        protected static string GetError(string responseContent, string prefix)
        {
            if(string.IsNullOrWhiteSpace(responseContent))
                return string.Empty;

            if(responseContent.Contains("error") && responseContent.Contains("errorKey"))
                try
                {
                    var errorWrapper = JsonConvert.DeserializeObject<ApiErrorWrapper>(responseContent);

                    return prefix + " " + errorWrapper.Error.Summary;
                }
                catch
                {
                    return responseContent;
                }

            return string.Empty;
        }


        /// <summary>
        /// Sends a synchronous DELETE to the ticket endpoint with the held ticket in a Basic
        /// Authorization header, only when a client exists and a ticket is set. The response is not
        /// examined and the client itself is not disposed.
        /// </summary>
        public void Dispose()
        {
            if(Connection.Client != null && !string.IsNullOrWhiteSpace(Connection.RequestWrapper.Ticket))
            {
                var request = new RestRequest("/api/-default-/public/authentication/versions/1/tickets/-me-",
                    Method.DELETE);
                request.AddHeader("Authorization", "Basic " + Connection.RequestWrapper.Ticket);
                Connection.Client.Delete(request);
            }
        }
    }
}
