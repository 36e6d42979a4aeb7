/*
 * Licence-mode query carrying only the inherited client code, registration code and token.
 */
namespace ZallaLor.WebService.Json.Dto
{
    public class JsonIsUserBasedLicenseRequest : JsonRequestDto
    {
    }
}
