/*
 * Builds RestSharp requests for the connector. CreateRequest makes JSON calls, adds the stored
 * ticket as a bearer Authorization header when one is set, and serializes any body with
 * Newtonsoft.Json. CreateAuthRequest adds no ticket and turns each key-value pair into a form
 * field. Changing Ticket affects only requests built after the change.
 */
using System.Collections.Generic;
using System.Net;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;

namespace Qualeto.Connector.RenmeNex.Api.Classes
{
    public class RequestWrapper : IRequestWrapper
    {
        private string _ticket;

        public string Ticket
        {
            get { return _ticket; }
            set { _ticket = value; }
        }

        public RequestWrapper(string ticket = null)
        {
            Ticket = ticket;
        }

        public IRestRequest CreateRequest(string resource, Method method, object body = null)
        {
            var request = new RestRequest(resource, method);
            request.AddHeader("Accept", "application/json");

            // A null, empty or whitespace ticket sends no Authorization header at all.
            if (!string.IsNullOrWhiteSpace(Ticket))
                request.AddHeader("Authorization", "Bearer " + Ticket);

            var serializedBody = JsonConvert.SerializeObject(body);

            // A null body attaches nothing, so GET calls go out with no request body.
            if (body != null)
                request.AddParameter("application/json", serializedBody, ParameterType.RequestBody);

            return request;
        }
        public IRestRequest CreateAuthRequest(string resource, Method method, List<KeyValuePair<string, string>> body = null)
        {
            var request = new RestRequest(resource, method);
            request.AddHeader("Accept", "application/x-www-form-urlencoded");;

            if ( body != null )
            {
                foreach ( var row in body)
                {
                    // Each pair becomes its own form-encoded field.
                    request.AddParameter(row.Key, row.Value, ParameterType.GetOrPost);
                }
            }

            return request;
        }
    }
}
