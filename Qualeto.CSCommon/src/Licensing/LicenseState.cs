namespace Qualeto.CSCommon.Licensing
{
    /// <summary>
    /// Whether this process holds a licence: set by LicenseLoader from the licence file and by
    /// QualetoLicense.Login from the concurrent-licence server. Until then it is NotLicensed.
    /// </summary>
    public static class LicenseState
    {
        public static LicenseStatus Current { get; set; }
    }

    public enum LicenseStatus
    {
        NotLicensed,
        Licensed
    }
}
