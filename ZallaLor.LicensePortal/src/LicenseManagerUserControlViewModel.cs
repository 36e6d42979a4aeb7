/*
 * Backs a WPF license management panel that verifies, activates and deactivates a license key
 * against a portal API. It can also activate offline, by writing a request file out and reading a
 * response file back. The constructor resolves the license object from the Caliburn.Micro IoC
 * container and loads any saved license file, and assigning License copies its dealer and customer
 * details into the bound properties. Online actions all run through DoApiCallAsync, which toggles
 * IsBusy and turns exceptions into log entries and message boxes. Verification fills Verified and
 * LicenseStatus, which CanActivate reads to enable the Activate command, and a successful
 * activation writes the license file, reloads it and resets that verification state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using Qualeto.CSCommon;
using Qualeto.CSCommon.Interfaces;
using Qualeto.CSCommon.Licensing;
using Caliburn.Micro;
using NLog;
using ZallaLor.Client.Ui.Common.ViewModels;
using Ubunye.Licensing.Client;
using Ubunye.Licensing.Crypto;
using Ubunye.Licensing.Extensions;
using Ubunye.Licensing.Types;
using MessageBox = System.Windows.MessageBox;
using LicenseStatus = Ubunye.Licensing.Types.LicenseStatus;

namespace ZallaLor.LicensePortal
{
    public class LicenseManagerUserControlViewModel : ViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Concrete license object from the IoC container, resolved again before each load or
        /// activation; the cast throws if the registered IQualetoLicense is of another type.
        /// </summary>
        private QualetoLicense _qualetoLicense;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly string _messageBoxCaption;

        private string _licenseKey;
        /// <summary>
        /// Null until a verification response arrives, and set back to null after an online
        /// activation.
        /// </summary>
        private LicenseStatus? _licenseStatus;
        private int _remainingActivations;
        private string _notes;
        private string _dealerCompanyName;
        private string _dealerContactName;
        private string _dealerContactSurname;
        private string _dealerEmail;
        private string _dealerTelephoneNumber;
        private string _customerCompanyName;
        private string _customerContactName;
        private string _customerContactSurname;
        private string _customerEmail;
        private string _customerTelephoneNumber;
        private bool _verified;
        private License _license;
        private bool _isBusy;
        private string _isBusyContent;
        /// <summary>
        /// When true, Verify and Activate take the file-based offline path instead of calling the
        /// server.
        /// </summary>
        private bool _offlineActivation;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Passes no owner window and creates no commands or license state, so every property stays
        /// at its default.
        /// </summary>
        public LicenseManagerUserControlViewModel() : base((Window)null)
        {
        }

        public LicenseManagerUserControlViewModel(Window owner) : base(owner)
        {
            // Verify needs a non-blank key, Deactivate needs a loaded license, and Activate
            // follows CanActivate.
            VerifyCommand = new RelayCommand(Verify, o => IsSerialValid());
            DeactivateCommand = new RelayCommand(Deactivate, o => _license != null);
            ActivateCommand = new RelayCommand(Activate, o => CanActivate());
            PhCommand = new RelayCommand(PhoneHome);
            _qualetoLicense = (QualetoLicense) IoC.Get<IQualetoLicense>();
            // Loading comes before LicenseKey is set because the key is read from the License this
            // call assigns; with no saved file, License stays null and so does the key.
            LoadLicenseFile();
            LicenseKey = License?.LicenseKey;
            _messageBoxCaption = QualetoConstants.ProductFullName;
        }

        #endregion Public Constructors

        #region Private Methods

        private bool IsSerialValid()
        {
            return !string.IsNullOrWhiteSpace(LicenseKey);
        }

        /// <summary>
        /// Offline, any non-blank key is enough. Online, the key must first be verified and the
        /// server status must be Activated, NearlyExpired or Deactivated, so a verified key with
        /// any other status leaves Activate disabled.
        /// </summary>
        private bool CanActivate()
        {
            if (OfflineActivation && IsSerialValid()) return true;

            if (VerifiedVisible == Visibility.Visible &&
                LicenseStatus != null &&
                (LicenseStatus == Ubunye.Licensing.Types.LicenseStatus.Activated ||
                 LicenseStatus == Ubunye.Licensing.Types.LicenseStatus.NearlyExpired ||
                 LicenseStatus == Ubunye.Licensing.Types.LicenseStatus.Deactivated))
            {
                return true;
            }

            return false;
        }

        private void LoadLicenseFile()
        {
            // With no saved license file, License keeps its current value and the container is not
            // queried.
            if (!QualetoLicense.LicenseFileExists(QualetoConstants.QualetoLicenseFileName)) return;

            _qualetoLicense = (QualetoLicense)IoC.Get<IQualetoLicense>();
            License = _qualetoLicense?.GetAvailableLicense(QualetoConstants.QualetoLicenseFileName);
        }

        private async void Deactivate(object obj)
        {
            // Only OK continues; Cancel or closing the box leaves the license untouched.
            var result = MessageBox.Show(Owner,
                Caption.DeactivateLicenseQuestion, _messageBoxCaption, MessageBoxButton.OKCancel);

            if (result == MessageBoxResult.OK)
            {
                DoDeactivate();
            }
        }

        private async void DoDeactivate()
        {
            IsBusyContent = Caption.DeactivatingLicense;

            await DoApiCallAsync(async () =>
            {
                // If this call throws, none of the clearing below runs, so the license file and
                // the shown details stay as they were.
                var response = await PortalApi.DeactivateAsync(LicenseKey, LicenseManager.GetComputerIdHash());

                Notes = null;
                // Setting License to null also clears all ten dealer and customer fields through
                // SetLicenseProperties.
                License = null;
                LicenseStatus = Ubunye.Licensing.Types.LicenseStatus.Deactivated;
                Verified = false;

                // The saved file is removed only after the server has accepted the deactivation.
                QualetoLicense.DeleteLicenseFile(QualetoConstants.QualetoLicenseFileName);

                MessageBox.Show(Owner,
                    $@"{Caption.LicenseSuccessfullyDeactivated}{Environment.NewLine}{response.LicenseStatusNote}", _messageBoxCaption,
                    MessageBoxButton.OK);
            });
        }

        private async void Verify(object obj)
        {
            if (OfflineActivation)
            {
                CreateOfflineActivationFile();
                return;
            }

            IsBusyContent = Caption.VerifyingLicense;

            await DoApiCallAsync(async () =>
            {
                var response = await PortalApi.VerifyAsync(LicenseKey);

                LicenseStatus = response.LicenseStatus;
                RemainingActivations = response.RemainingActivations;
                Notes = response.Notes;

                // A response without dealer or customer information leaves those fields null
                // rather than throwing.
                DealerCompanyName = response.LicenseDealerInformation?.CompanyName;
                DealerContactName = response.LicenseDealerInformation?.ContactName;
                DealerContactSurname = response.LicenseDealerInformation?.ContactSurname;
                DealerEmail = response.LicenseDealerInformation?.Email;
                DealerTelephoneNumber = response.LicenseDealerInformation?.TelephoneNumber;

                CustomerCompanyName = response.LicenseCustomerInformation?.CompanyName;
                CustomerContactName = response.LicenseCustomerInformation?.ContactName;
                CustomerContactSurname = response.LicenseCustomerInformation?.ContactSurname;
                CustomerEmail = response.LicenseCustomerInformation?.Email;
                CustomerTelephoneNumber = response.LicenseCustomerInformation?.TelephoneNumber;

                // Set last so the Verified setter raises VerifiedVisible and NotesVisible after
                // Notes already holds the server value.
                Verified = true;
            });
        }

        private void CreateOfflineActivationFile()
        {
            // The request is built and serialized before the folder dialog opens, from the
            // customer fields as they are at that moment.
            var informationJson = JsonSerializer.Serialize(GetOfflineLicenseActivationInformation());

            var folderBrowser = new FolderBrowserDialog();
            // Cancelling the dialog, or an empty selection, writes nothing and shows no message.
            if (folderBrowser.ShowDialog() != DialogResult.OK ||
                string.IsNullOrWhiteSpace(folderBrowser.SelectedPath)) return;
            var requestFilePath = Path.Combine(folderBrowser.SelectedPath, $"{QualetoConstants.QualetoProductCode}-Request.txt");

            try
            {
                // FileMode.Create replaces an existing request file of the same name in that
                // folder.
                using (var fileStream = new FileStream(requestFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
                using (var writer = new StreamWriter(fileStream, Encoding.UTF8))
                {
                    writer.Write(informationJson);
                }

                MessageBox.Show(Owner, Caption.OfflineLicenseRequestCreated, _messageBoxCaption, MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                // Write failures are logged and shown to the user, not rethrown.
                Logger.Error(ex.GetMessage());
                MessageBox.Show(Owner, ex.GetMessage(), _messageBoxCaption, MessageBoxButton.OK);
            }
        }

        private async void PhoneHome(object obj)
        {
            // Unlike the other API calls this sets no busy text, so only IsBusy changes.
            await DoApiCallAsync(async () =>
            {
                var parameters = new Dictionary<string, object>
                {
                    { "source", "portal" },
                    { "count", 5 },
                    { "timestamp", DateTime.UtcNow }
                };

                // Uses the key from the license object's LicenseResponse, not the LicenseKey
                // property; if that response is null, the resulting exception is reported by
                // DoApiCallAsync.
                var success = await PortalApi.PhoneHomeAsync(_qualetoLicense.LicenseResponse.LicenseKey, parameters);
                var message = success
                    ? Caption.PhoneHomeActivationSuccessful
                    : Caption.PhoneHomeActivationFailed;

                MessageBox.Show(Owner, $@"{Caption.ActivationStatus} : {message}", _messageBoxCaption,
                    MessageBoxButton.OK);
            });
        }

        private async void Activate(object obj)
        {
            if (OfflineActivation)
            {
                ActivateOffline();
                return;
            }

            // Online activation needs all five customer fields, and CustomerInformationComplete
            // shows the prompt itself when one is missing.
            if (!CustomerInformationComplete()) return;

            IsBusyContent = Caption.ActivatingLicense;

            await DoApiCallAsync(async () =>
            {
                var informationRequest = GetLicenseActivationInformation();
                var license = await PortalApi.ActivateAsync(LicenseKey, informationRequest);

                // A missing root certificate aborts before any license file is written.
                if (PortalApi.RootCertificate == null)
                {
                    throw new ApplicationException(Caption.ErrorServerCertificateMissing);
                }

                LicenseKeyGenerator.VerifyExceptionThrows(PortalApi.RootCertificate.Export(X509ContentType.Cert));

                _qualetoLicense = (QualetoLicense)IoC.Get<IQualetoLicense>();
                // The server's license is written before reloading, so LoadLicenseFile reads back
                // what was just saved and License, with its dealer and customer fields, comes from
                // that file.
                QualetoLicense.CreateLicenseFile(QualetoConstants.QualetoLicenseFileName, license);

                LoadLicenseFile();
                // Clearing status and Verified disables Activate again, unless offline mode is on,
                // until the key is verified anew.
                Notes = string.Empty;
                LicenseStatus = null;
                Verified = false;
            });
        }

        /// <summary>
        /// Creates the config directory when missing, then writes the bytes there under the license
        /// file name, replacing any file already present.
        /// </summary>
        private static void SaveCert(byte[] certBytes)
        {
            if (!Directory.Exists(QualetoConstants.QualetoConfigDirectory))
            {
                Directory.CreateDirectory(QualetoConstants.QualetoConfigDirectory);
            }

            File.WriteAllBytes(Path.Combine(QualetoConstants.QualetoConfigDirectory, QualetoConstants.QualetoLicenseFileName), certBytes);
        }

        /// <summary>
        /// Whitespace-only values count as missing, so a blank telephone number alone blocks
        /// activation.
        /// </summary>
        private bool CustomerInformationComplete()
        {
            if (!string.IsNullOrWhiteSpace(CustomerCompanyName) &&
                !string.IsNullOrWhiteSpace(CustomerContactName) &&
                !string.IsNullOrWhiteSpace(CustomerContactSurname) &&
                !string.IsNullOrWhiteSpace(CustomerEmail) &&
                !string.IsNullOrWhiteSpace(CustomerTelephoneNumber)) return true;

            MessageBox.Show(Owner, Caption.CustomerDetailsEnterCustomerDetails, _messageBoxCaption, MessageBoxButton.OK);
            return false;
        }

        private void ActivateOffline()
        {
            var openFileDialog = new OpenFileDialog
            {
                Filter = Caption.BinFileFilter
            };

            if (openFileDialog.ShowDialog() != DialogResult.OK) return;

            // Checked before the new license is written, so the upgrade message appears only when
            // a license existed beforehand; a first offline activation ends with no confirmation
            // box.
            var licenseExists = QualetoLicense.LicenseFileExists(QualetoConstants.QualetoLicenseFileName);

            try
            {
                // FileShare.None keeps other processes from opening the response file while it is
                // read.
                using (var fileStream = new FileStream(openFileDialog.FileName, FileMode.Open, FileAccess.Read, FileShare.None))
                using (var reader = new BinaryReader(fileStream, Encoding.UTF8))
                {
                    // The whole file is read in one call, with its length cast to int.
                    var responseFileBytes = reader.ReadBytes((int)fileStream.Length);
                    var certContent = ParseOfflineLicense(responseFileBytes);

                    // now load new certificate
                    _qualetoLicense = (QualetoLicense)IoC.Get<IQualetoLicense>();
                    _qualetoLicense.ActivateOffline(certContent);

                    // The key in LicenseKey must verify against this machine's id hash; otherwise
                    // the license file is not written and the error is shown.
                    if (!LicenseKeyGenerator.Verify(LicenseManager.GetComputerIdHash(), LicenseKey))
                    {
                        throw new ApplicationException(Caption.ErrorCouldNotActivateTheLicense);
                    }

                    QualetoLicense.CreateLicenseFile(QualetoConstants.QualetoLicenseFileName, _qualetoLicense.LicenseResponse);

                    // Assigning License refreshes the dealer and customer fields from the new
                    // license.
                    License = _qualetoLicense.LicenseResponse;
                }

                if (licenseExists)
                {
                    MessageBox.Show(Owner,
                        Caption.TheLicenseHasBeenUpgradedSuccessfully, _messageBoxCaption,
                        MessageBoxButton.OK);
                }
            }
            catch (Exception ex)
            {
                // Any failure from parsing, verification or file access lands here and is logged
                // and shown.
                Logger.Error(ex.GetMessage());
                MessageBox.Show(Owner, ex.GetMessage(), _messageBoxCaption, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Reads a 4-byte length N, then N bytes returned as UTF-8 text, then the remaining bytes,
        /// which are passed to VerifyExceptionThrows. For a 110-byte file with N = 10, keyEnd is 14
        /// and the verified tail is 96 bytes. BitConverter reads N in machine byte order. A file
        /// under 4 bytes, or an N that is negative or runs past the end, throws, and
        /// ActivateOffline's catch reports it.
        /// </summary>
        private string ParseOfflineLicense(byte[] bytes)
        {
            // read the length of the license key
            var keyLen = BitConverter.ToInt32(bytes, 0);

            // remove license key from file
            var keyEnd = sizeof(int) + keyLen;
            var licenseValue = bytes.Length - keyEnd;

            var keyVal = new byte[keyLen];
            var licVal = new byte[licenseValue];

            Buffer.BlockCopy(bytes, sizeof(int), keyVal, 0, keyLen);
            Buffer.BlockCopy(bytes, keyEnd, licVal, 0, licenseValue);

            // The tail is verified before the text is returned, so an exception here stops
            // ActivateOffline before anything is activated.
            LicenseKeyGenerator.VerifyExceptionThrows(licVal);

            // return the certificate json
            return Encoding.UTF8.GetString(keyVal);
        }

        /// <summary>
        /// Shared by the online and offline requests, which is why the offline request type must
        /// derive from LicenseActivationRequest. Customer fields are trimmed, and null ones stay
        /// null.
        /// </summary>
        private void FillLicenseActivationInformation(LicenseActivationRequest request)
        {
            // Falls back to the container when no license object has been resolved yet.
            var qualetoLicense = _qualetoLicense ?? (QualetoLicense)IoC.Get<IQualetoLicense>();
            request.MachineId = LicenseManager.GetComputerIdHash();
            request.ApplicationId = new Guid(QualetoConstants.QualetoApplicationGuid);
            request.ApplicationVersion = QualetoLicense.QualetoVersion(qualetoLicense);

            request.CustomerInformation =
                new PersonalInformation
                {
                    CompanyName = CustomerCompanyName?.Trim(),
                    ContactName = CustomerContactName?.Trim(),
                    ContactSurname = CustomerContactSurname?.Trim(),
                    Email = CustomerEmail?.Trim(),
                    TelephoneNumber = CustomerTelephoneNumber?.Trim()
                };
        }

        private LicenseActivationRequest GetLicenseActivationInformation()
        {
            var request = new LicenseActivationRequest();
            FillLicenseActivationInformation(request);
            return request;
        }

        private OfflineLicenseActivationRequest GetOfflineLicenseActivationInformation()
        {
            var request = new OfflineLicenseActivationRequest();
            FillLicenseActivationInformation(request);

            // The key is set before hashing because it is part of the hash input.
            request.LicenseKey = LicenseKey;
            request.RequestHash = GetBase64String(request);
            request.RequestHash = GetBase64String(request);
            
            return request;
        }

        private string GetBase64String(OfflineLicenseActivationRequest request)
        {
            var md5 = MD5.Create();

            // The four values are joined with no separator, and null parts become empty text.
            // ASCII encoding turns any non-ASCII character into '?' before hashing.
            var source = $"{request.LicenseKey}{request.CalibrationValue}{request.MachineId}{request.CurrentDate}";
            var bearbeitet = md5.ComputeHash(Encoding.ASCII.GetBytes(source));

            // An MD5 digest is 16 bytes, so the Base64 result is always 24 characters.
            return Convert.ToBase64String(bearbeitet);
        }

        /// <summary>
        /// Exceptions are caught and reported here, so the async void command handlers that await
        /// it do not throw. When an inner exception is present, it alone is logged and its message
        /// is appended to the outer one in a single box.
        /// </summary>
        private async Task DoApiCallAsync(Func<Task> apiAction)
        {
            IsBusy = true;
            try
            {
                await apiAction();
            }
            catch (Exception ex)
            {
                // IsBusy is cleared before the modal message box opens, and again in finally.
                IsBusy = false;

                if (ex.InnerException != null)
                {
                    Logger.Error(ex.InnerException.GetMessage());
                    MessageBox.Show(Owner,
                        $"{ex.GetMessage()}{Environment.NewLine}{Caption.ErrorExceptionMessage}{ex.InnerException.GetMessage()}", QualetoConstants.ProductFullName,
                        MessageBoxButton.OK);
                    return;
                }

                Logger.Error(ex.GetMessage());
                MessageBox.Show(Owner, ex.GetMessage(), _messageBoxCaption, MessageBoxButton.OK);
            }
            finally
            {
                IsBusyContent = null;
                // Runs after every call, successful or not, before IsBusy is cleared.
                UnbufferedLicenseManagerClient.Shutdown();
                IsBusy = false;
            }
        }

        #endregion Private Methods

        #region Public Properties

        public string LicenseKey { get => _licenseKey; set => SetNotifyingProperty(() => LicenseKey, ref _licenseKey, value); }

        public LicenseStatus? LicenseStatus { get => _licenseStatus; set => SetNotifyingProperty(() => LicenseStatus, ref _licenseStatus, value); }

        public int RemainingActivations
        {
            get => _remainingActivations;
            set => SetNotifyingProperty(() => RemainingActivations, ref _remainingActivations, value);
        }

        public string Notes
        {
            get => _notes;
            set
            {
                SetNotifyingProperty(() => Notes, ref _notes, value);
                // NotesVisible depends on Notes, so it is raised with every change.
                RaisePropertyChanged(nameof(NotesVisible));
            }
        }

        public string DealerCompanyName { get => _dealerCompanyName; set => SetNotifyingProperty(() => DealerCompanyName, ref _dealerCompanyName, value); }

        public string DealerContactName { get => _dealerContactName; set => SetNotifyingProperty(() => DealerContactName, ref _dealerContactName, value); }

        public string DealerContactSurname { get => _dealerContactSurname; set => SetNotifyingProperty(() => DealerContactSurname, ref _dealerContactSurname, value); }

        public string DealerEmail { get => _dealerEmail; set => SetNotifyingProperty(() => DealerEmail, ref _dealerEmail, value); }

        public string DealerTelephoneNumber { get => _dealerTelephoneNumber; set => SetNotifyingProperty(() => DealerTelephoneNumber, ref _dealerTelephoneNumber, value); }

        public string CustomerCompanyName { get => _customerCompanyName; set => SetNotifyingProperty(() => CustomerCompanyName, ref _customerCompanyName, value); }

        public string CustomerContactName
        {
            get => _customerContactName;
            set => SetNotifyingProperty(() => CustomerContactName, ref _customerContactName, value);
        }

        public string CustomerContactSurname
        {
            get => _customerContactSurname;
            set => SetNotifyingProperty(() => CustomerContactSurname, ref _customerContactSurname, value);
        }

        public string CustomerEmail { get => _customerEmail; set => SetNotifyingProperty(() => CustomerEmail, ref _customerEmail, value); }

        public string CustomerTelephoneNumber
        {
            get => _customerTelephoneNumber;
            set => SetNotifyingProperty(() => CustomerTelephoneNumber, ref _customerTelephoneNumber, value);
        }

        public bool Verified
        {
            get => _verified;
            set
            {
                SetNotifyingProperty(() => Verified, ref _verified, value);
                // VerifiedVisible and NotesVisible both derive from Verified, so both are raised
                // again.
                RaisePropertyChanged(nameof(VerifiedVisible));
                RaisePropertyChanged(nameof(NotesVisible));
            }
        }

        /// <summary>
        /// The setter writes the field directly and copies the details through
        /// SetLicenseProperties; assigning null clears them all.
        /// </summary>
        public License License
        {
            get => _license;
            private set
            {
                _license = value;
                SetLicenseProperties();
            }
        }

        /// <summary>
        /// Overwrites any values that were typed in or received from verification; with no license,
        /// every field becomes null.
        /// </summary>
        private void SetLicenseProperties()
        {
            DealerCompanyName = License?.DealerInformation?.CompanyName;
            DealerContactName = License?.DealerInformation?.ContactName;
            DealerContactSurname = License?.DealerInformation?.ContactSurname;
            DealerEmail = License?.DealerInformation?.Email;
            DealerTelephoneNumber = License?.DealerInformation?.TelephoneNumber;

            CustomerCompanyName = License?.CustomerInformation?.CompanyName;
            CustomerContactName = License?.CustomerInformation?.ContactName;
            CustomerContactSurname = License?.CustomerInformation?.ContactSurname;
            CustomerEmail = License?.CustomerInformation?.Email;
            CustomerTelephoneNumber = License?.CustomerInformation?.TelephoneNumber;
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetNotifyingProperty(() => IsBusy, ref _isBusy, value);
        }

        public string IsBusyContent { get => _isBusyContent; set => SetNotifyingProperty(() => IsBusyContent, ref _isBusyContent, value); }

        public bool OfflineActivation
        {
            get => _offlineActivation;
            set
            {
                SetNotifyingProperty(() => OfflineActivation, ref _offlineActivation, value);
                RaisePropertyChanged(nameof(VerifiedVisible));
                // PersonalInfoVisible depends on OfflineActivation, so it is raised again.
                RaisePropertyChanged(nameof(PersonalInfoVisible));
            }
        }

        /// <summary>
        /// Hidden, unlike the Collapsed used elsewhere, keeps the element's layout space.
        /// </summary>
        public Visibility IsNfrVisible => License?.IsNfr == true ? Visibility.Visible : Visibility.Hidden;

        public Visibility VerifiedVisible => Verified ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Visible only when the key is verified and the notes hold non-whitespace text.
        /// </summary>
        public Visibility NotesVisible => Verified && !string.IsNullOrWhiteSpace(Notes) ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Shown for offline mode, a loaded license or a verified key.
        /// </summary>
        public Visibility PersonalInfoVisible => OfflineActivation || License != null || Verified ? Visibility.Visible : Visibility.Collapsed;

        public Visibility DetailsVisible => License != null ? Visibility.Visible : Visibility.Collapsed;

        public IEnumerable<Addon> Addons => License?.Addons;

        #endregion Public Properties

        #region Commands

        public ICommand VerifyCommand { get; set; }
        public ICommand ActivateCommand { get; set; }
        public ICommand DeactivateCommand { get; set; }
        public ICommand PhCommand { get; set; }

        #endregion

        #region Captions

        public string LicenseKeyCaption => Caption.LicenseKey;

        public string KeyCaption => Caption.Key;

        /// <summary>
        /// Returns Caption.Verify when online and Caption.Verifying when offline activation is on.
        /// </summary>
        public string VerifyCaption
        {
            get
            {
                if (!OfflineActivation)
                {
                    return Caption.Verify;
                }

                return Caption.Verifying;
            }
        }

        public string ActivateCaption => Caption.Activate;

        public string DeactivateCaption => Caption.Deactivate;

        public string StatusCaption => Caption.Status;

        public string RemainingActivationsCaption => Caption.RemainingActivations;

        public string NotesCaption => Caption.Notes;

        public string GeneralInformationCaption => Caption.GeneralInformation;

        public string LicenseDescriptionCaption => Caption.LicenseDescription;

        public string LicenseExpiryDateCaption => Caption.ExpiryDate;

        public string SapExpiryDateCaption => Caption.SapExpiryDate;
        public string SapMaxVersionCaption => Caption.SapMaxVersion;

        public string NotForResaleCaption => Caption.NotForResale;

        public string DealerInformationCaption => Caption.LicenseDealerInformation;

        public string CustomerInformationCaption => Caption.LicenseCustomerInformation;

        public string CompanyCaption => Caption.Company;

        public string EmailCaption => Caption.Email;

        public string TelephoneCaption => Caption.Telephone;

        public string AddOnsCaption => Caption.AddOns;

        public string TypeCaption => Caption.Type;

        public string DescriptionCaption => Caption.LicenseDescription;

        public string ExpiryDateCaption => Caption.ExpiryDate;

        public string CountCaption => Caption.Count;

        public string OfflineActivationCaption => Caption.OfflineActivation;

        public string NameCaption => Caption.Name;

        public string SurnameCaption => Caption.Surname;

        #endregion Captions
    }
}
