/*
 * Update-check request that adds a server version string to the inherited client fields.
 */
namespace ZallaLor.WebService.Json.Dto
{
    public class JsonCapturePackUpdateRequest : JsonRequestDto
    {
        public string ServerVersion { get; set; }
    }
}
