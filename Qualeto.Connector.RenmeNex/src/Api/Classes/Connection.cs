/*
 * Holds the server settings, builds the RestClient and its derived addresses, and obtains an
 * access token that RequestWrapper carries as its Ticket. The six-argument constructor calls
 * CreateClient, which sets BaseAddress, AuthAddress and LicenseAddress; the two-argument one does
 * not, leaving Client null and IsConnected false. GetTicket posts a password grant to the identity
 * server and keeps the credentials, so RefreshConnection can repeat the login when HttpTransact
 * meets a 401.
 */
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Qualeto.Connector.RenmeNex.Api.Resources;
using Qualeto.Connector.RenmeNex.Helpers;
using Qualeto.Connector.RenmeNex.Models;
using Qualeto.Connector.RenmeNex.Properties;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace Qualeto.Connector.RenmeNex.Api.Classes
{
    public class Connection : IConnection
    {
        /// <summary>
        /// Captured by GetTicket and reused by RefreshConnection.
        /// </summary>
        private string userId;
        private string password;
        private string id_token;
        public RestClient Client { get; private set; }


        public IRequestWrapper RequestWrapper { get; set; }

        public IResponseParser Parser { get; set; }

        public string ServerAddress { get; }
        public int? Port { get; }
        public bool UseSsl { get; }
        public int? IdentityPort { get; }
        public int? WebPort { get; }

        public string BaseAddress { get; private set; }

        public string AuthAddress { get; private set; }

        public string LicenseAddress { get; private set; }

        /// <summary>
        /// True once a client exists; it says nothing about whether a ticket is held.
        /// </summary>
        public bool IsConnected => Client != null;


        public Connection(string serverAddress, int port)
        {
            this.ServerAddress = serverAddress;
            this.Port = port;
            this.Parser = new ResponseParser();
            this.RequestWrapper = new RequestWrapper(null);
        }


        public Connection(
            IResponseParser parser, 
            IRequestWrapper wrapper,
            string serverAddress, 
            int? port, 
            int? identityPort, 
            int? webPort)
        {
            this.Parser = parser;
            this.ServerAddress = serverAddress;
            this.Port = port;
            this.IdentityPort = identityPort;
            this.WebPort = webPort;
            this.RequestWrapper = wrapper;

            CreateClient();
        }


        /// <summary>
        /// Requires AuthAddress, which only CreateClient sets. The ticket is cleared first, so a
        /// failed login leaves no earlier token behind. A body that deserializes to null throws
        /// AuthenticationFailed, and a response without an access token throws LoginUnsuccessful.
        /// </summary>
        public async Task GetTicket(string userId, string password, CancellationToken token)
        {
            this.userId = userId;
            this.password = password;
            // Sets TLS 1.2 for the whole process, not just this request.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
           
            this.RequestWrapper.Ticket = null;

            var parameters = new List<KeyValuePair<string, string>>()
            {
                new KeyValuePair<string, string>("client_id", "renmenex-connector"),
                new KeyValuePair<string, string>("grant_type", "password"),
                new KeyValuePair<string, string>("username", userId),
                new KeyValuePair<string, string>("password", password)
            };

            var client = new HttpClient { BaseAddress = new Uri(AuthAddress) };
            var authResponse = await client.PostAsync("realms/renmenex/protocol/openid-connect/token",
                new FormUrlEncodedContent(parameters), token);
            var content = await authResponse.Content.ReadAsStringAsync();
            var accessTokenModel = JsonConvert.DeserializeObject<AccessTokenModel>(content);

            if(accessTokenModel == null)
                throw new Exception(Properties.Resources.AuthenticationFailed);
            if(!string.IsNullOrWhiteSpace(accessTokenModel.AccessToken))
            {
                this.RequestWrapper.Ticket = accessTokenModel.AccessToken;

            }

            if(string.IsNullOrEmpty(this.RequestWrapper.Ticket))
                throw new Exception(Properties.Resources.LoginUnsuccessful);
        }
        

        private void CreateClient()
        {
            string protocol = "https";
            BaseAddress = Port == 0 ? $"{protocol}" + "://" + $"{ServerAddress}" + "/alfresco" : $"{protocol}://{ServerAddress}:{Port}/alfresco";

            AuthAddress = $"https://{ServerAddress}:{IdentityPort}/auth/";

            LicenseAddress =  $"https://{ServerAddress}:{WebPort}/api/v1/";

            // Timeout is in milliseconds, so requests give up after 60 seconds.
            this.Client = new RestClient(BaseAddress) { Timeout = 60000 };

            this.Client.UseNewtonsoftJson();
        }

        /// <summary>
        /// Must follow a GetTicket call, since it replays the credentials that call stored.
        /// </summary>
        public async Task RefreshConnection(CancellationToken token)
        {

            await GetTicket(userId, password, token);
        }


        /// <summary>
        /// Asks the identity server to end the session; the response is not checked and the ticket
        /// stays in RequestWrapper.
        /// </summary>
        public async Task Logout()
        {
            var client = new HttpClient { BaseAddress = new Uri(AuthAddress) };
            var authResponse = await client.GetAsync("realms/renmenex/protocol/openid-connect/logout?id_token_hint="+id_token);

        }
    }
}
