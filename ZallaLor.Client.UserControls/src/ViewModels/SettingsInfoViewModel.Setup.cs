using System;
using Caliburn.Micro;
using Telerik.Windows.Controls;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class SettingsInfoViewModel
    {
        /// <summary>
        /// The services ZallaLor.Client.Desktop's container hands the Info page. The licence is read at once, so its status shows
        /// before the page is loaded; only an administrator may change the installation type.
        /// </summary>
        public SettingsInfoViewModel(IWebService webService, IUpdateAvailableScreen updateAvailableScreen,
            ICheckUpdateScreen checkUpdateScreen, IWindowManager windowManager, IInfoSettings infoSettings,
            IPersistence<IInfoSettings> infoSettingsPersistence) : this()
        {
            _webService = webService;
            _updateAvailableScreen = updateAvailableScreen;
            _checkUpdateScreen = checkUpdateScreen;
            _windowManager = windowManager;
            _infoSettings = infoSettings;
            _infoSettingsPersistence = infoSettingsPersistence;

            OpenLicenseManagerCommand = new DelegateCommand(OpenLicenseManager);

            IsEnabled = IsAdministrator();

            LoadLicenseFile();
            CheckLicenseStatus();
        }

        /// <summary>
        /// Once Initialise has set the running version, its release date and notes are asked for.
        /// </summary>
        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);

            GetCurrentVersionInfo(VersionString);
        }

        /// <summary>
        /// True when the concurrent-licence server grants a seat to the login the licence holds (the server and
        /// user the main view set on it). With no server or user there is nothing to test; a refusal shows in the
        /// licence status; a failed call is logged and counts as false.
        /// </summary>
        public bool TestSettings()
        {
            if (string.IsNullOrEmpty(_qualetoLicense?.WebServerUrl) || string.IsNullOrEmpty(_qualetoLicense.Username))
                return false;

            try
            {
                if (_qualetoLicense.Login())
                    return true;
                LicenseStatus = Properties.Resources.LoginFailedLicense;
                return false;
            }
            catch (Exception ex)
            {
                Logger.Error(ex.ProcessException());
                return false;
            }
        }
    }
}
