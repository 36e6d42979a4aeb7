using UbunyeLicenseStatus = Ubunye.Licensing.Types.LicenseStatus;

namespace Qualeto.CSCommon.Licensing
{
    /// <summary>
    /// Reads the licence file at QualetoConstants.QualetoLicenseFileName and records in LicenseState
    /// whether it holds a valid licence.
    /// </summary>
    public static class LicenseLoader
    {
        public static QualetoLicense LoadLicense(bool throwOnError)
        {
            var license = new QualetoLicense(throwOnError);
            LicenseState.Current = license.Status == UbunyeLicenseStatus.Valid ? LicenseStatus.Licensed : LicenseStatus.NotLicensed;
            return license;
        }
    }
}
