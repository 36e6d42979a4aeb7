/*
 * Licence-mode answer: whether licensing is per user, plus a sign-on flag.
 */
namespace ZallaLor.WebService.Json.Dto
{
    public class JsonIsUserBasedLicenseResponse
    {
        public bool IsUserBased { get; set; }

        public bool EnableQualetoCaptureSso { get; set; }
    }
}
