/*
 * Login body that serializes the user id and password to the JSON keys userId and password.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class Credentials
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }
        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
