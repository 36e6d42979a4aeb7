using System.Globalization;
using System.Resources;

namespace ZallaLor.LicensePortal
{
    /// <summary>
    /// The licence manager's captions and messages (Caption.resx).
    /// </summary>
    internal static class Caption
    {
        /// <summary>
        /// Created on first access through ResourceManager, not when the class loads.
        /// </summary>
        private static ResourceManager _resourceManager;

        /// <summary>
        /// The base name must match the embedded Caption.resx resource name. Otherwise every lookup
        /// fails.
        /// </summary>
        internal static ResourceManager ResourceManager => _resourceManager ??= new ResourceManager("ZallaLor.LicensePortal.Caption", typeof(Caption).Assembly);

        /// <summary>
        /// When null, ResourceManager uses the current UI culture. Each property reads again on
        /// every access, so a culture change shows on the next read.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// GetString returns null when a key is missing from the resources, so a renamed resx entry
        /// shows as an empty caption.
        /// </summary>
        internal static string Activate => ResourceManager.GetString("Activate", Culture);
        internal static string ActivatingLicense => ResourceManager.GetString("ActivatingLicense", Culture);
        internal static string ActivationStatus => ResourceManager.GetString("ActivationStatus", Culture);
        internal static string AddOns => ResourceManager.GetString("AddOns", Culture);
        internal static string BinFileFilter => ResourceManager.GetString("BinFileFilter", Culture);
        internal static string Company => ResourceManager.GetString("Company", Culture);
        internal static string Count => ResourceManager.GetString("Count", Culture);
        internal static string CustomerDetailsEnterCustomerDetails => ResourceManager.GetString("CustomerDetailsEnterCustomerDetails", Culture);
        internal static string Deactivate => ResourceManager.GetString("Deactivate", Culture);
        internal static string DeactivateLicenseQuestion => ResourceManager.GetString("DeactivateLicenseQuestion", Culture);
        internal static string DeactivatingLicense => ResourceManager.GetString("DeactivatingLicense", Culture);
        internal static string Email => ResourceManager.GetString("Email", Culture);
        internal static string ErrorCouldNotActivateTheLicense => ResourceManager.GetString("ErrorCouldNotActivateTheLicense", Culture);
        internal static string ErrorExceptionMessage => ResourceManager.GetString("ErrorExceptionMessage", Culture);
        internal static string ErrorServerCertificateMissing => ResourceManager.GetString("ErrorServerCertificateMissing", Culture);
        internal static string ExpiryDate => ResourceManager.GetString("ExpiryDate", Culture);
        internal static string GeneralInformation => ResourceManager.GetString("GeneralInformation", Culture);
        internal static string Key => ResourceManager.GetString("Key", Culture);
        internal static string LicenseCustomerInformation => ResourceManager.GetString("LicenseCustomerInformation", Culture);
        internal static string LicenseDealerInformation => ResourceManager.GetString("LicenseDealerInformation", Culture);
        internal static string LicenseDescription => ResourceManager.GetString("LicenseDescription", Culture);
        internal static string LicenseKey => ResourceManager.GetString("LicenseKey", Culture);
        internal static string LicenseSuccessfullyDeactivated => ResourceManager.GetString("LicenseSuccessfullyDeactivated", Culture);
        internal static string Name => ResourceManager.GetString("Name", Culture);
        internal static string NotForResale => ResourceManager.GetString("NotForResale", Culture);
        internal static string Notes => ResourceManager.GetString("Notes", Culture);
        internal static string OfflineActivation => ResourceManager.GetString("OfflineActivation", Culture);
        internal static string OfflineLicenseRequestCreated => ResourceManager.GetString("OfflineLicenseRequestCreated", Culture);
        internal static string PhoneHomeActivationFailed => ResourceManager.GetString("PhoneHomeActivationFailed", Culture);
        internal static string PhoneHomeActivationSuccessful => ResourceManager.GetString("PhoneHomeActivationSuccessful", Culture);
        internal static string RemainingActivations => ResourceManager.GetString("RemainingActivations", Culture);
        internal static string SapExpiryDate => ResourceManager.GetString("SapExpiryDate", Culture);
        internal static string SapMaxVersion => ResourceManager.GetString("SapMaxVersion", Culture);
        internal static string Status => ResourceManager.GetString("Status", Culture);
        internal static string Surname => ResourceManager.GetString("Surname", Culture);
        internal static string Telephone => ResourceManager.GetString("Telephone", Culture);
        internal static string TheLicenseHasBeenUpgradedSuccessfully => ResourceManager.GetString("TheLicenseHasBeenUpgradedSuccessfully", Culture);
        internal static string Type => ResourceManager.GetString("Type", Culture);
        internal static string Verify => ResourceManager.GetString("Verify", Culture);
        internal static string Verifying => ResourceManager.GetString("Verifying", Culture);
        internal static string VerifyingLicense => ResourceManager.GetString("VerifyingLicense", Culture);
    }
}
