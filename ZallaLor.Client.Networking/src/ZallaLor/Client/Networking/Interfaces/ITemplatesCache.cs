using ZallaLor.WebService.Json.Dto;

namespace ZallaLor.Client.Networking.Interfaces
{
    /// <summary>
    /// The server's templates kept as JSON files
    /// </summary>
    public interface ITemplatesCache : ICache<JsonTemplate>
    {
    }
}
