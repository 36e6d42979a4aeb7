using System.Configuration;

namespace ZallaLor.LicensePortal
{
    /// <summary>
    /// Where PortalApi finds the licence portal. The address is not in the code: it is the program's
    /// "LicenseApiAddress" app setting (a base URL ending in "/"), or set here before the first call.
    /// </summary>
    public static class LicenseUiApiConstants
    {
        public static string LicenseApiAddress { get; set; } = ConfigurationManager.AppSettings["LicenseApiAddress"];
    }
}
