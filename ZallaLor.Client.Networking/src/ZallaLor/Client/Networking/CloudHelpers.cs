/*
 * Registers a client with the cloud service and returns the registration code from its reply.
 * RegisterClientAsync serialises a name and description to JSON and posts it, with the caller's
 * token in a header, to the api/Clients path under the configured cloud URL. It then checks the
 * status and reads the code from the deserialised body.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZallaLor.Client.Networking.Dtos;
using ZallaLor.Client.Networking.Exceptions;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.SettingsProvider;

namespace ZallaLor.Client.Networking
{
    /// <summary>
    /// Cloud Service helpers
    /// </summary>
    public class CloudHelpers
    {
        /// <summary>
        /// Registers a new scanner
        /// </summary>
        public static async Task<string> RegisterClientAsync(string name, string description, string token,
            CancellationToken cancellationToken)
        {
            try
            {
                // Only Name and Description are set, so these two fields make up the whole request
                // body.
                ClientCreateDto client = new ClientCreateDto();
                client.Description = description;
                client.Name = name;
                string json = JsonConvert.SerializeObject(client);
                using HttpClient httpClient = new HttpClient();
                using HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, SettingsProvider.SettingsProvider.CloudUrl + "api/Clients");
                // The body is sent as UTF-8 with a JSON media type.
                request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                // The token goes in a custom WebAppToken header rather than the Authorization
                // header.
                request.Headers.Add("WebAppToken", token);
                HttpResponseMessage response = await httpClient.SendAsync(request, cancellationToken);
                // A non-success status throws here, before the body is read, and the catch below
                // wraps that error.
                response.EnsureSuccessStatusCode();

                string result = await response.Content.ReadAsStringAsync();

                // The reply is expected to be a ClientGetDto whose ClientRegistrationCode holds
                // the code.
                ClientGetDto? responseModel = (ClientGetDto?)JsonConvert.DeserializeObject(result, typeof(ClientGetDto));

                return responseModel.ClientRegistrationCode;
            }
            catch (Exception e)
            {
                // Every failure, including cancellation and HTTP errors, surfaces as
                // CloudServiceException carrying only the message text.
                throw new CloudServiceException($"Error registering client - {e.Message}");
            }
        }
    }

}
