/*
 * Name and description fields shared by client create and get payloads.
 */
using ServiceStack;

namespace ZallaLor.Client.Networking.Dtos
{
    public abstract class ClientDtoBase
    {
        public string Description { get; set; }
        public string Name { get; set; }
    }
}
