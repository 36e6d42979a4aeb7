/*
 * Registration outcome: one of four result codes, an error message and the client registration
 * code.
 */
namespace ZallaLor.WebService.Json.Dto
{
    public class JsonRegisterClientResponse : JsonDto
    {
        public enum RegistrationResult
        {
            Success,
            ClientCodeNotFound,
            ClientAlreadyRegistered,
            Error
        }

        public RegistrationResult Result { get; set; }

        public string ErrorMessage { get; set; }

        public string ClientRegistrationCode { get; set; }
    }
}
