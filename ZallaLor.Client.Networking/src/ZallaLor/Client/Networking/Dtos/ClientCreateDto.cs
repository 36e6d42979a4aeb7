/*
 * Client creation payload carrying only the inherited name and description.
 */
using ServiceStack;

namespace ZallaLor.Client.Networking.Dtos
{
    public class ClientCreateDto : ClientDtoBase
    {
    }
}
