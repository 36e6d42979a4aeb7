// Stand-in for Norvedor.Licensing.Types (the licensing library is not served).
// Here the licence is the plain record ZallaLor.Client.UserControls's DesktopClientMainViewModel reads from the web server's answer;
// a new one holds no serial number and is not valid (status Invalid).
using System;

namespace Norvedor.Licensing.Types
{
    public class License
    {
        public string SerialNumber { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public DateTime? MaintenanceExpirationDate { get; set; }

        public LicenseDataSource LicenseDataSource { get; set; } = new LicenseDataSource();

        public LicenseStatus LicenseStatus { get; set; } = LicenseStatus.Invalid;
    }

    public class LicenseDataSource
    {
        public string SourceStringName { get; set; }

        public string SourceStringDetails { get; set; }
    }

    public enum LicenseStatus
    {
        Invalid,
        Valid
    }
}
