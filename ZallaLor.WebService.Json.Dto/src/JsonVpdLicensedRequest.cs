/*
 * Licence query that sends the client host name, and its boolean answer.
 */
namespace ZallaLor.WebService.Json.Dto
{
    public class JsonVpdLicensedRequest : JsonRequestDto
    {
        public string ClientHostName { get; set; }
    }

    public class JsonVpdLicensedResponse : JsonDto
    {
        public bool IsLicensed { get; set; }
    }
}
