// Stand-in for Ubunye.Licensing.Types.License (the licensing SDK is not served).
// Here it carries what the licence portal returns on activation and what the licence file holds. CheckStatus
// never finds it valid: the stand-in has no signature check, so no signature is accepted.
using System.Collections.Generic;

namespace Ubunye.Licensing.Types
{
    public class License
    {
        public string LicenseKey { get; set; }

        public PersonalInformation DealerInformation { get; set; }

        public PersonalInformation CustomerInformation { get; set; }

        public bool IsNfr { get; set; }

        public List<Addon> Addons { get; set; }

        public LicenseStatus CheckStatus()
        {
            return string.IsNullOrWhiteSpace(LicenseKey) ? LicenseStatus.NotActivated : LicenseStatus.Invalid;
        }
    }

    public class PersonalInformation
    {
        public string CompanyName { get; set; }

        public string ContactName { get; set; }

        public string ContactSurname { get; set; }

        public string Email { get; set; }

        public string TelephoneNumber { get; set; }
    }

    public class Addon
    {
        public string Type { get; set; }

        public string Description { get; set; }

        public string ExpiryDate { get; set; }

        public int Count { get; set; }
    }

    public enum LicenseStatus
    {
        Valid,
        Invalid,
        Expired,
        NotFound,
        NotActivated,
        Active,
        Activated,
        NearlyExpired,
        Disabled,
        Deactivated
    }
}
