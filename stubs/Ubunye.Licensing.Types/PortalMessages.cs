// Stand-in for the Ubunye licensing SDK's portal message types (the SDK is not served).
// Here they are the plain shapes ZallaLor.LicensePortal.PortalApi writes to and reads from the licence portal.
using System;

namespace Ubunye.Licensing.Types
{
    public class LicenseActivationRequest
    {
        public string MachineId { get; set; }

        public Guid ApplicationId { get; set; }

        public string ApplicationVersion { get; set; }

        public PersonalInformation CustomerInformation { get; set; }
    }

    public class OfflineLicenseActivationRequest : LicenseActivationRequest
    {
        public string LicenseKey { get; set; }

        public string RequestHash { get; set; }

        public string CalibrationValue { get; set; }

        public string CurrentDate { get; set; }
    }

    public class LicenseVerificationResponse
    {
        public LicenseStatus LicenseStatus { get; set; }

        public int RemainingActivations { get; set; }

        public string Notes { get; set; }

        public PersonalInformation LicenseDealerInformation { get; set; }

        public PersonalInformation LicenseCustomerInformation { get; set; }
    }

    public class LicenseDeactivationResponse
    {
        public string LicenseStatusNote { get; set; }
    }

    public class SoftwareUpdateInformation
    {
        public string SoftwareVersion { get; set; }

        public string InstallInfo { get; set; }

        public string DownloadLocation { get; set; }

        public string ReleaseNotes { get; set; }

        public DateTime Created { get; set; }
    }

    public class ProblemDetails
    {
        public string Title { get; set; }
    }
}
