/*
 * Fields every derived request carries: the client code, the registration code and the token.
 */
namespace ZallaLor.WebService.Json.Dto
{
    public class JsonRequestDto : JsonDto
    {
        public string ClientCode { get; set; }

        public string ClientRegistrationCode { get; set; }

        public string Token { get; set; }
    }
}
