/*
 * Metadata upload request subtype that adds no members to its base.
 */
namespace ZallaLor.WebService.Json.Dto
{
    public class JsonFtpMetadataUploadRequest : JsonMetadataUploadRequest
    {
    }
}
