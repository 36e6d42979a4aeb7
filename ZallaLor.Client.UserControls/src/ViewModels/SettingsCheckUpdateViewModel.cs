/*
 * Lets the user choose a folder, download an advertised update into it with live progress, and
 * then launch the downloaded file. SelectFolder must run before Download, because Download
 * combines the chosen folder with the file name taken from the update's download location. The
 * IsBusy and _completed flags, with the file actually existing on disk, drive the Caliburn guard
 * properties (CanDownload, CanInstall, CanCancel), which enable or disable the matching actions.
 * Cancel reaches into the running download through the shared client field, and Download reacts to
 * that cancellation once the await returns or throws.
 */
using Caliburn.Micro;
using NLog;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using ZallaLor.Client.Networking.RestCalls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;
using Ubunye.Licensing.Types;

namespace ZallaLor.Client.UserControls.ViewModels
{
  public class SettingsCheckUpdateViewModel : Screen, ICheckUpdateScreen
  {
    /// <summary>
    /// The in-flight downloader, kept as a field so Cancel can signal it while Download is awaiting
    /// it.
    /// </summary>
    private HttpClientDownloadWithProgress client;
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    /// <summary>
    /// Full path of the downloaded file; Install and CanInstall check it on disk.
    /// </summary>
    private string _destination;
    /// <summary>
    /// Folder picked in SelectFolder; only a successful, unfiltered pick updates it.
    /// </summary>
    private string _destinationPath;
    /// <summary>
    /// True only after a download finishes without cancellation, which enables Install and disables
    /// Download.
    /// </summary>
    private bool _completed;

    private SoftwareUpdateInformation _updateInformation;
    private bool _allowDownload;
    private string _releaseNotes;
    private double _value;
    private double _maximum;
    private string _progressText;
    private bool _isBusy;
    private string _newVersionNumber;

    protected override void OnViewLoaded(object view)
    {
      DisplayName = SettingsUiMessages.SettingsCheckUpdateViewModel_DisplayName;
      // Raises a change for Icon so the view reads it again once loaded.
      NotifyOfPropertyChange(() => Icon);
      base.OnViewLoaded(view);
    }

    #region Properties

    public Image Icon
    {
      get
      {
        // Any failure while building the bitmap yields null instead of an exception in a binding
        // getter, and each read builds a new Image.
        try
        {
          var bitmap = new BitmapImage(new Uri("resources/WarningImage.png",
                                               UriKind.Absolute));
          var image = new Image();
          image.Source = bitmap;
          return image;
        }
        catch
        {
          return null;
        }
      }
    }

    public void Install()
    {
      // Guards against the file having been removed since the download finished; shows a message
      // and does nothing else.
      if (!File.Exists(_destination))
      {
        MessageBox.Show(SelectPage.SelectPage.Server_Windows_reference);
        return;
      }

      System.Diagnostics.Process.Start(_destination);

      TryClose();
    }


    /// <summary>
    /// Being async void, it lets no exception reach the caller, so the outer catch resets the
    /// progress state and reports the error.
    /// </summary>
    public async void Download()
    {
      try
      {
        _completed = false;
        // Clearing _completed first disables Install for as long as the new download runs.
        NotifyOfPropertyChange(() => CanInstall);
        // Sets a process-wide callback that accepts a server certificate only when it reports no
        // SSL policy errors.
        System.Net.ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, sslPolicyErrors) => (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None);
        if (AllowDownload)
        {
          var downloadLink = UpdateInformation.DownloadLocation;
          var fileName = GetFileName(downloadLink);
          // If SelectFolder has not set _destinationPath, Path.Combine throws here and the outer
          // catch reports it.
          _destination = Path.Combine(_destinationPath, fileName);

          // A file left from an earlier attempt is removed so the new download starts from
          // scratch.
          if (File.Exists(_destination))
          {
            File.Delete(_destination);
          }

          client = new HttpClientDownloadWithProgress(downloadLink, _destination);
          try
          {
            client.ProgressChanged += (totalFileSize, totalBytesDownloaded, progressPercentage) =>
            {
              // Progress events may be raised off the UI thread, so bound properties are updated
              // through the dispatcher.
              Execute.OnUIThread(() =>
              {
                IsBusy = true;
                ProgressText = SettingsUiMessages.SettingsCheckUpdateViewModel_Download_Progress(progressPercentage.ToString());
                Value = totalBytesDownloaded;
                // An unknown total size gives 0, which the Maximum setter ignores while the
                // current maximum is below 2.
                Maximum = totalFileSize != null ? (double)totalFileSize : 0;
              });
            };

            await client.StartDownload();

            // A cancelled download can also return normally, so the token is checked to decide
            // between success and cancellation.
            if (!client._cancellationTokenSource.Token
                       .IsCancellationRequested)
            {
              _completed = true;
              IsBusy = false;
              NotifyOfPropertyChange(() => CanInstall);

              MessageBox.Show(SettingsUiMessages.SettingsCheckUpdateViewModel_Download_Downloadcompleted);
            }
            else
            {
              IsBusy = false;
              ProgressText = "";
              NewVersionNumber = null;

              MessageBox.Show(SettingsUiMessages.SettingsCheckUpdateViewModel_Download_Downloadcancelled);

              TryClose(false);
            }
          }
          catch (WebException exc)
          {
            IsBusy = false;
            ProgressText = "";
            NewVersionNumber = null;
            // Cancellation can surface as a WebException; it then gets the cancelled message and
            // closes, while other web errors are only shown.
            if (client._cancellationTokenSource.Token.IsCancellationRequested)
            {
              MessageBox.Show(SettingsUiMessages.SettingsCheckUpdateViewModel_Download_Downloadcancelled);

              TryClose(false);
            }
            else
            {
              MessageBox.Show(exc.Format());
            }
          }
          catch (Exception exc)
          {
            IsBusy = false;
            ProgressText = "";
            NewVersionNumber = null;
            MessageBox.Show(exc.Format());
          }
          finally
          {
            // Runs after every outcome; the field still holds the disposed instance afterwards.
            client?.Dispose();
          }
        }
        else
        {
          IsBusy = false;
          ProgressText = "";
          NewVersionNumber = null;

          MessageBox.Show(SettingsUiMessages.SettingsCheckUpdateViewModel_Download_Downloadcancelled);

          TryClose(false);
        }
      }
      catch (Exception exc)
      {
        IsBusy = false;
        ProgressText = "";
        NewVersionNumber = null;

        MessageBox.Show(exc.Format());
      }
    }

    public bool SelectFolder()
    {
      try
      {
        var directoryName = @"c:\temp";
        var dialog = new RadOpenFolderDialog
                     {
                       Owner = Application.Current.MainWindow,
                       InitialDirectory = @"c:\temp",
                       AllowNavigationToNetworkLocations = true,
                       ShowHiddenItems = true,
                       Filter = "Folders (*.)|*.",
                       IsFileExtensionHidden = false
                     };

        dialog.DirectoryRequesting += Dialog_DirectoryRequesting;
        var result = dialog.ShowDialog();
        if (result.HasValue && result.Value)
        {
          directoryName = dialog.FileName;
          // A folder on one of the policy-filtered drives is rejected with a prefix match that
          // ignores case, so "D:\Temp" matches a filter entry "d:\".
          if (GroupPolicyDrive.DrivesToFilter.Any(drive => directoryName == null ? false : directoryName.StartsWith(drive, StringComparison.OrdinalIgnoreCase)))
          {
            MessageBox.Show(SelectPage.SelectPage.Server_Windows_reference, SelectPage.SelectPage.Server_Windows_title, MessageBoxButton.OK);
            return false;
          }

          _destinationPath = dialog.FileName;
        }
        else
        {
          return false;
        }

      }
      catch (Exception exc)
      {
        IsBusy = false;
        ProgressText = "";
        NewVersionNumber = null;
        MessageBox.Show(exc.Format());
      }
      return true;
    }

    /// <summary>
    /// Greys out filtered drives while the user browses; a null filter list leaves every location
    /// available.
    /// </summary>
    private void Dialog_DirectoryRequesting(object sender, DirectoryRequestingEventArgs e)
    {
      if (GroupPolicyDrive.DrivesToFilter == null) return;
      e.Available = GroupPolicyDrive.DrivesToFilter.All(drive => !e.Path.StartsWith(drive, StringComparison.OrdinalIgnoreCase));
    }

    public SoftwareUpdateInformation UpdateInformation
    {
      get => _updateInformation;
      // Copies notes and version out of the new value, so assigning null clears both, and raises
      // CanDownload because it depends on DownloadLocation.
      set
      {
        _updateInformation = value;
        ReleaseNotes = _updateInformation?.ReleaseNotes;
        NewVersionNumber = _updateInformation?.SoftwareVersion;
        NotifyOfPropertyChange(() => UpdateInformation);
        NotifyOfPropertyChange(() => CanDownload);
      }
    }

    /// <summary>
    /// Unescapes the URL and keeps its last '/' segment, so ".../files/Setup%20v2.exe" becomes
    /// "Setup v2.exe"; a trailing slash or a segment of only dots, such as "..", throws instead of
    /// returning a name.
    /// </summary>
    private static string GetFileName(string url)
    {
      var path = Uri.UnescapeDataString(url);
      var fileName = Path.GetFileName(path.Split('/').Last());
      if (string.IsNullOrWhiteSpace(fileName) || fileName.Trim().Trim('.').Length == 0)
      {
        throw new ArgumentException("The download location does not name a file.", nameof(url));
      }

      return fileName;
    }

    public void Cancel()
    {
      // When no download is running there is nothing to stop, so the dialog just closes.
      if (!IsBusy)
      {
        TryClose();
        return;
      }

      if (MessageBox.Show(SettingsUiMessages.SettingsCheckUpdateViewModel_Cancel_Question,
                          SettingsUiMessages.SettingsCheckUpdateViewModel_Cancel_Title,
                          MessageBoxButton.YesNo) == MessageBoxResult.Yes)
      {
        // Only signals cancellation; Download sees the token afterwards, shows the cancelled
        // message and closes the dialog.
        client?.Cancel();
      }
    }

    public bool AllowDownload
    {
      get => _allowDownload;
      set
      {
        _allowDownload = value;
        NotifyOfPropertyChange(() => AllowDownload);
      }
    }

    public string ReleaseNotes
    {
      get => _releaseNotes;
      set
      {
        _releaseNotes = value;
        NotifyOfPropertyChange(() => ReleaseNotes);
      }
    }

    public double Value
    {
      get => _value;
      set
      {
        _value = value;
        NotifyOfPropertyChange(() => Value);
      }
    }

    public double Maximum
    {
      get => _maximum;
      set
      {
        // Changes smaller than 2 are dropped to cut notification noise, so going from 1000 to
        // 1001.5 keeps 1000.
        if (Math.Abs(_maximum - value) < 2)
          return;

        _maximum = value;
        NotifyOfPropertyChange(() => Maximum);
      }
    }

    public string ProgressText
    {
      get => _progressText;
      set
      {
        _progressText = value;
        NotifyOfPropertyChange(() => ProgressText);
      }
    }

    public bool IsBusy
    {
      get => _isBusy;
      set
      {
        // Returning early on an unchanged value stops the repeated progress callbacks from raising
        // the four notifications each time.
        if (_isBusy == value) return;
        _isBusy = value;

        NotifyOfPropertyChange(() => IsBusy);
        // The guard properties read IsBusy, so the bound buttons only update when these changes
        // are raised.
        NotifyOfPropertyChange(() => CanCancel);
        NotifyOfPropertyChange(() => CanInstall);
        NotifyOfPropertyChange(() => CanDownload);
      }
    }

    public string NewVersionNumber
    {
      get => _newVersionNumber;
      set
      {
        _newVersionNumber = value;
        NotifyOfPropertyChange(() => NewVersionNumber);
      }
    }

    public string CurrentVersionNumber => ApplicationVersion.ProductVersion?.ToString();

    /// <summary>
    /// Needs both a finished, uncancelled download and the file still present on disk.
    /// </summary>
    public bool CanInstall => File.Exists(_destination) ? _completed : false;

    public bool CanCancel => IsBusy;

    /// <summary>
    /// Download stays disabled while no location is known, while the running version cannot be
    /// read, during a download, and after one completes.
    /// </summary>
    public bool CanDownload => UpdateInformation?.DownloadLocation != null
                            && CurrentVersionNumber != null
                            && IsBusy == false
                            && (_completed == false);

    public string DownloadCaption => SettingsUiMessages.SettingsCheckUpdateViewModel_DownloadCaption;

    public string InstallCaption => SettingsUiMessages.SettingsCheckUpdateViewModel_InstallCaption;

    public string CancelCaption => SharedLocalization.Cancel;

    public string WhatsNew => SettingsUiMessages.SettingsCheckUpdateViewModel_WhatsNew;

    public string NewVersionCaption => SelectPage.SelectPage.Server_New_Version;

    public string CurrentVersionCaption => SelectPage.SelectPage.Client_current_Version;

    #endregion
  }
}
