/*
 * Client as read back: base fields plus its identifier and registration code.
 */
using ServiceStack;

namespace ZallaLor.Client.Networking.Dtos
{
    public class ClientGetDto : ClientDtoBase
    {
        public string ClientRegistrationCode { get; set; }
        public string Id { get; set; }
    }
}
