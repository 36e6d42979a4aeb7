/*
 * Login response: the ticket id and its user id, wrapped under the JSON key entry.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    public class TicketResponse
    {
        [JsonProperty("entry")]
        public Ticket Ticket { get; set; }
    }
    public class Ticket
    {
        [JsonProperty("id")]
        public string Id { get; set; }
        [JsonProperty("userId")]
        public string UserId { get; set; }
    }
}
