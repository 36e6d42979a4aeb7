using System.Threading.Tasks;
using Qualeto.CSCommon.Interfaces;

namespace Qualeto.CSCommon.Licensing
{
    /// <summary>
    /// Tells which features the licence unlocks through its licence holder. Without a licence holder (no
    /// valid licence) no feature is enabled.
    /// </summary>
    public class FeatureToLicenseMapChecker
    {
        private readonly IQualetoLicense _qualetoLicense;

        public FeatureToLicenseMapChecker(IQualetoLicense qualetoLicense)
        {
            _qualetoLicense = qualetoLicense;
        }

        public Task<LicenseHolderDto> GetLicenseHolder()
        {
            return Task.FromResult(_qualetoLicense?.LicenseHolder ?? new LicenseHolderDto());
        }
    }

    /// <summary>
    /// The holder of a valid licence and the features it has bought.
    /// </summary>
    public class LicenseHolderDto
    {
        public string ObjectId { get; set; }

        public string CompanyName { get; set; }

        public bool ProEnabled { get; set; }
    }
}
