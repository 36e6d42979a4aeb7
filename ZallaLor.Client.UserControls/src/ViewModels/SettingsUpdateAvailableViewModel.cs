/*
 * Drives a dialog that offers a newer desktop version, downloads its installer and runs it.
 * Setting UpdateInformation fills the release notes and version text and enables Download.
 * Download streams the file from the given Url into the updates folder, reports progress on the UI
 * thread, and on success enables Install, which starts the downloaded file and closes the dialog.
 * Cancel either closes an idle dialog or, after the user confirms, cancels the running download,
 * which then ends in Download's catch block. The Can* properties follow Caliburn.Micro's guard
 * convention for the methods of the same name, so changes to IsBusy or the completed flag re-raise
 * them.
 */
using System;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Properties;
using System.Net;
using ZallaLor.WebService.Json.Dto;
using System.Reflection;
using System.IO;
using NLog;
using ZallaLor.Client.UserControls.Common;

namespace ZallaLor.Client.UserControls.ViewModels
{
    [Export(typeof(IUpdateAvailableScreen))]
    public class SettingsUpdateAvailableViewModel : Caliburn.Micro.Screen, IUpdateAvailableScreen
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created anew by each Download and kept so that Cancel can call CancelAsync on the
        /// transfer in flight.
        /// </summary>
        private WebClient _webClient;
        /// <summary>
        /// Full path of the installer. It is null until the first Download, and File.Exists then
        /// reports false, so Install stays disabled.
        /// </summary>
        private string _destination;
        /// <summary>
        /// Set only after DownloadFileTaskAsync finishes without throwing. Together with the file
        /// still existing, it gates Install and blocks a second Download.
        /// </summary>
        private bool _completed;
        private ZallaLor.WebService.Json.Dto.JsonCapturePackUpdateResponse _updateInformation;
        private string _releaseNotes;
        private double _value;
        private double _maximum;
        private string _progressText;
        private bool _isBusy;
        private string _newVersionNumber;

        protected override void OnViewLoaded(object view)
        {
            DisplayName = Resources.SettingsUpdateAvailableViewModel_Update;
            ProgressText = string.Empty;
            base.OnViewLoaded(view);
        }

        /// <summary>
        /// Runs the downloaded file as a new process and closes the dialog. If the file has gone
        /// since the download, it shows an error instead and leaves the dialog open.
        /// </summary>
        public void Install()
        {
            if (!File.Exists(_destination))
            {
                System.Windows.Forms.MessageBox.Show(
                    Resources.SettingsUpdateAvailableViewModel_Install_Message,
                    Resources.SettingsUpdateAvailableViewModel_Install_Caption_Error);
                return;
            }
            System.Diagnostics.Process.Start(_destination);
            TryClose();
        }

        /// <summary>
        /// This is async void, so callers cannot await it. Failures of the transfer are handled
        /// inside by resetting the busy state and showing a message.
        /// </summary>
        public async void Download()
        {
            IsBusy = true;
            // Clearing the completed flag before the new transfer keeps Install disabled until
            // this download succeeds.
            _completed = false;
            NotifyOfPropertyChange(() => CanInstall);

            _webClient = new WebClient();
            _webClient.DownloadProgressChanged += ClientOnDownloadProgressChanged;
            var url = UpdateInformation.Url;
            // The file name is taken from the URL, so the installer is stored in the updates
            // folder under that name.
            var file = HttpPortalCaller.GetFileName(url);
            _destination = Path.Combine(FilePathConstants.SvUpdatesFolder, file);

            // An earlier file of the same name is removed first, so an old copy from a previous
            // run does not sit at the path that Install checks.
            if (File.Exists(_destination)) File.Delete(_destination);
            try
            {
                await _webClient.DownloadFileTaskAsync(url,_destination);
                _completed = true;
                IsBusy = false;
                NotifyOfPropertyChange(() => CanInstall);
            }
            catch (WebException ex)
            {
                IsBusy = false;
                Maximum = 1;
                ProgressText = null;
                // CancelAsync, called from Cancel, makes the awaited download throw a WebException
                // with status RequestCanceled. That case is expected, so it is not logged, and the
                // dialog closes after telling the user.
                if (ex.Status == WebExceptionStatus.RequestCanceled)
                {
                    System.Windows.Forms.MessageBox.Show(
                    Resources.SettingsUpdateAvailableViewModel_Download_Canceled,
                    Resources.SettingsUpdateAvailableViewModel_Install_Caption_Error
                    );
                    TryClose();
                }
                else
                {
                    Logger.Error(ex);
                    System.Windows.Forms.MessageBox.Show(ex.Message, Resources.SettingsUpdateAvailableViewModel_Install_Caption_Error);
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;
                Maximum = 1;
                ProgressText = null;
                Logger.Error(ex);
                System.Windows.Forms.MessageBox.Show(ex.Message, Resources.SettingsUpdateAvailableViewModel_Install_Caption_Error);
            }
        }
        /// <summary>
        /// WebClient may raise this off the UI thread, so bound properties are set through the
        /// application dispatcher. For example, 1536 of 3072 bytes gives Value 1536 and the text
        /// "1.5 kb/3 kb".
        /// </summary>
        private void ClientOnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs args)
        {
            Application.Current.Dispatcher.Invoke(() =>
                                                              {
                                                                  IsBusy = true;
                                                                  Value = args.BytesReceived;
                                                                  ProgressText = string.Format("{0} kb/{1} kb",
                                                                      Math.Round(
                                                                          (double)args.BytesReceived / 1024, 2),
                                                                      Math.Round((double)args.TotalBytesToReceive / 1024,
                                                                          2));
                                                              });
        }

        /// <summary>
        /// When idle, this simply closes the dialog. While busy it asks first, with No as the
        /// default answer, and only Yes cancels the transfer; the dialog then closes through
        /// Download's cancellation handling.
        /// </summary>
        public void Cancel()
        {
            if (IsBusy == false)
                TryClose();
            else if (MessageBox.Show(Resources.SettingsUpdateAvailableViewModel_Cancel_Message,
                Resources.SettingsUpdateAvailableViewModel_Cancel_Caption, MessageBoxButton.YesNo, MessageBoxImage.Question,
                MessageBoxResult.No, MessageBoxOptions.None) == MessageBoxResult.Yes)
                _webClient?.CancelAsync();
        }

        #region Properties
        /// <summary>
        /// Builds a new Image from an application pack resource on every read. If the resource
        /// cannot be loaded, the getter returns null rather than throwing.
        /// </summary>
        public System.Windows.Controls.Image Icon
        {
            get
            {
                try
                {
                    var resource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/ZallaLor.Client;Component/Resources/Images/system-software-update-2.png", UriKind.Absolute));
                    var icon = new System.Windows.Controls.Image();
                    icon.Source = resource;
                    return icon;
                }
                catch
                {
                    return null;
                }
            }
        }

        public ZallaLor.WebService.Json.Dto.JsonCapturePackUpdateResponse UpdateInformation
        {
            get { return _updateInformation; }
            set
            {
                // Null is accepted: the release notes and version become null, and CanDownload
                // turns false because there is no Url.
                _updateInformation = value;
                ReleaseNotes = _updateInformation?.ReleaseNotes;
                NewVersionNumber = _updateInformation?.DesktopVersion;
                NotifyOfPropertyChange(() => UpdateInformation);
                NotifyOfPropertyChange(() => CanDownload);
            }
        }

        public string ReleaseNotes
        {
            get { return _releaseNotes; }
            set
            {
                _releaseNotes = value;
                NotifyOfPropertyChange(() => ReleaseNotes);
            }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                _value = value;
                NotifyOfPropertyChange(() => Value);
            }
        }

        public double Maximum
        {
            get { return _maximum; }
            set
            {
                // Changes smaller than 2 are dropped without notification. For example, going from
                // 100 to 101.5 keeps 100, while going from 100 to 102 is stored.
                if (Math.Abs(_maximum - value) < 2)
                    return;
                _maximum = value;
                NotifyOfPropertyChange(() => Maximum);

            }
        }

        public string ProgressText
        {
            get { return _progressText; }
            set
            {
                _progressText = value;
                NotifyOfPropertyChange(() => ProgressText);
            }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set
            {
                // Returning on an unchanged value avoids re-raising the guards. The three Can*
                // notifications follow because each of them depends on IsBusy.
                if (_isBusy == value) return;
                _isBusy = value;
                NotifyOfPropertyChange(() => IsBusy);
                NotifyOfPropertyChange(() => CanCancel);
                NotifyOfPropertyChange(() => CanInstall);
                NotifyOfPropertyChange(() => CanDownload);
            }
        }

        public string NewVersionNumber
        {
            get { return _newVersionNumber; }
            set
            {
                _newVersionNumber = value;
                NotifyOfPropertyChange(() => NewVersionNumber);
            }
        }
        public string CurrentVersionNumber
        {
            // Reports the version of the assembly that holds this view model.
            get { return @Assembly.GetExecutingAssembly()?.GetName().Version.ToString(); }
        }
        public bool CanInstall
        {
            // True only when the download finished and the file is still on disk, so deleting the
            // installer outside the app disables Install the next time the guard is read.
            get { return File.Exists(_destination) ? _completed : false; }
        }
        public bool CanCancel { get { return IsBusy; } }
        /// <summary>
        /// Requires an update Url, no running transfer and no finished download, so each dialog
        /// instance downloads successfully at most once.
        /// </summary>
        public bool CanDownload { get { return _updateInformation?.Url != null && IsBusy == false && _completed == false; } }

        /// <summary>
        /// These caption properties only pass localized resource strings to the view.
        /// </summary>
        public string DownloadCaption { get { return Resources.SettingsUpdateAvailableViewModel_Download; } }
        public string InstallCaption { get { return Resources.SettingsUpdateAvailableViewModel_Install; } }
        public string CancelCaption { get { return Resources.Common_Cancel; } }
        public string WhatsNew { get { return Resources.Common_WhatsNew; } }
        public string NewVersionCaption { get { return Resources.SettingsUpdateAvailableViewModel_NewVersion; } }
        public string CurrentVersionCaption { get { return Resources.SettingsUpdateAvailableViewModel_CurrentVersion; } }

        #endregion
    }
}
