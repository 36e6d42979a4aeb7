using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using Qualeto.ConcurrentLicense;
using Qualeto.CSCommon.Interfaces;
using License = Ubunye.Licensing.Types.License;
using UbunyeLicenseStatus = Ubunye.Licensing.Types.LicenseStatus;

namespace Qualeto.CSCommon.Licensing
{
    /// <summary>
    /// The product licence: the licence file written after the licence portal activated a key (read when
    /// the object is made), or a seat on the concurrent-licence server (Login). A licence file counts only
    /// when its licence checks as Valid.
    /// </summary>
    public class QualetoLicense : IQualetoLicense
    {
        private readonly bool _throwOnError;

        /// <param name="throwOnError">True: a licence file that cannot be read throws; false: it is reported
        /// as Invalid.</param>
        public QualetoLicense(bool throwOnError = false)
        {
            _throwOnError = throwOnError;
            GetAvailableLicense(QualetoConstants.QualetoLicenseFileName);
        }

        /// <summary>
        /// The licence read from the last licence file, valid or not; null when there was none to read.
        /// </summary>
        public License License { get; private set; }

        public UbunyeLicenseStatus Status { get; private set; }

        /// <summary>
        /// The licence taken from an offline activation response.
        /// </summary>
        public License LicenseResponse { get; private set; }

        public LicenseHolderDto LicenseHolder { get; private set; }

        public string Username { get; set; }

        public string Password { get; set; }

        public string LicenseHolderObjectId { get; set; }

        public string WebServerUrl { get; set; }

        /// <summary>
        /// Reads the licence file at path; returns its licence only when it checks as Valid, else null
        /// (Status tells why: NotFound, Invalid, ...).
        /// </summary>
        public License GetAvailableLicense(string path)
        {
            License = null;
            LicenseHolder = null;
            if (!LicenseFileExists(path))
            {
                Status = UbunyeLicenseStatus.NotFound;
                return null;
            }

            try
            {
                License = JsonSerializer.Deserialize<License>(File.ReadAllText(path));
            }
            catch (Exception) when (!_throwOnError)
            {
            }

            Status = License?.CheckStatus() ?? UbunyeLicenseStatus.Invalid;
            if (Status != UbunyeLicenseStatus.Valid) return null;

            LicenseHolder = new LicenseHolderDto
            {
                ObjectId = License.LicenseKey,
                CompanyName = License.CustomerInformation?.CompanyName,
                ProEnabled = License.Addons?.Any(a => a.Type == "Pro") == true
            };
            return License;
        }

        public void ActivateOffline(string licenseJson)
        {
            LicenseResponse = JsonSerializer.Deserialize<License>(licenseJson);
        }

        /// <summary>
        /// Takes a seat on the concurrent-licence server at WebServerUrl; LicenseState.Current tells
        /// whether one was granted (a seat whose expiry date has passed is not).
        /// </summary>
        public bool Login()
        {
            ConcurrentLicenseApi.Url = WebServerUrl;
            // Run off the caller's thread: the API awaits without ConfigureAwait, which would deadlock a UI thread.
            var response = Task.Run(() => ConcurrentLicenseApi.LoginAsync(Username, Password)).Result;
            var granted = response != null && response.Success && (response.ExpiryDate == null || response.ExpiryDate > DateTime.Now);
            LicenseState.Current = granted ? LicenseStatus.Licensed : LicenseStatus.NotLicensed;
            return granted;
        }

        public static bool LicenseFileExists(string path)
        {
            return File.Exists(path);
        }

        public static void CreateLicenseFile(string path, License license)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(license));
        }

        public static void DeleteLicenseFile(string path)
        {
            if (LicenseFileExists(path)) File.Delete(path);
        }

        /// <summary>
        /// The version of the running program, sent with an activation request.
        /// </summary>
        public static string QualetoVersion(QualetoLicense qualetoLicense)
        {
            var assembly = Assembly.GetEntryAssembly() ?? typeof(QualetoLicense).Assembly;
            return FileVersionInfo.GetVersionInfo(assembly.Location).ProductVersion;
        }
    }
}
