/*
 * Runs TWAIN scans through Saraff.Twain and collects the transferred pages in a DocumentProcessor.
 * The constructor makes sure the configured temp folder exists and empties it. Both ScanDocument
 * and StartTwain go through IntScanDocument. It replaces the processor and opens the data source
 * manager inside TWIPHelper.SafeUsing. It then picks a source from the input settings and
 * acquires, either silently with capabilities or a profile applied, or with the driver's own UI.
 * Each transferred page arrives in Twain_EndXfer. GUI access and scan state changes are published
 * through the event aggregator.
 */
using Caliburn.Micro;
using Braravik.Engine.Standard;
using NLog;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.ViewModels;
using ZallaLor.SystemTypes.Enums;
using Saraff.Twain;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TWIPCommonLib;

namespace ZallaLor.Client.UserControls.Helpers
{
    public partial class Twain
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IInputSettings _inputSettings;

        /// <summary>
        /// IntScanDocument swaps in a new instance at the start of every scan. Pages must be read
        /// from it before the next scan starts.
        /// </summary>
        internal DocumentProcessor DocumentProcessor = new DocumentProcessor();
        private bool _cancel = false;
        /// <summary>
        /// Twain_EndXfer copies this flag into each transfer, so setting it to true during a scan
        /// stops further pages. The scan methods reset it to false, because IntScanDocument only
        /// returns true.
        /// </summary>
        public bool Cancel
        {
            get { return _cancel; }
            set { _cancel = value; }
        }

        public Twain(IEventAggregator eventAggregator, IInputSettings inputSettings)
        {
            this._eventAggregator = eventAggregator;
            this._inputSettings = inputSettings;
            // The config is the static shared instance from DesktopClientMainViewModel, and
            // IntScanDocument assigns it again on each scan.
            DocumentProcessor.Config = DesktopClientMainViewModel._configure;
            if (!Directory.Exists(DesktopClientMainViewModel._configure.TempFolder))
            {
                Directory.CreateDirectory(DesktopClientMainViewModel._configure.TempFolder);
            }
            // Creating an instance deletes every file left in the temp folder from earlier runs.
            ClearDirectory(DesktopClientMainViewModel._configure.TempFolder);
        }

        /// <summary>
        /// Deletes only the files directly in the folder; subfolders and their contents stay. Each
        /// file's attributes are set to Normal first, so read-only files can be deleted too. A
        /// missing folder is a no-op.
        /// </summary>
        public static void ClearDirectory(string targetDirectory)
        {
            if (!Directory.Exists(targetDirectory))
            {
                return;
            }
            string[] files = Directory.GetFiles(targetDirectory);
            for (int i = 0; i < files.Length; i = i + 1)
            {
                string fileName = files[i];
                File.SetAttributes(fileName, FileAttributes.Normal);
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Returns a full path but does not create the file. For example, if temp.txt and
        /// temp(1).txt exist, the result ends in temp(2).txt. The name check uses List.Contains,
        /// which is case-sensitive. The directory must already exist.
        /// </summary>
        public static string GetUniqueFileName(string destinationDirectory)
        {
            string uniqueFileName = "temp.txt";
            List<string> existingFiles = Directory.GetFiles(destinationDirectory, "*.*")
                .Select(Path.GetFileName).ToList();
            int counter = 1;
            while (existingFiles.Contains(uniqueFileName))
            {
                uniqueFileName = $"temp({counter++}).txt";
            }
            return Path.Combine(destinationDirectory, uniqueFileName);
        }

        public async Task ScanDocument(string scanProfile)
        {
            await _eventAggregator.PublishOnUIThreadAsync(
                new GuiAccessEvent(true, Language.Instance.MainWindow9Session3Scanning1));
            // The scan after this runs synchronously on the calling thread, so the GUI event is
            // published and a short await happens first.
            await Task.Delay(30);
            this.Cancel = false;
            this.Cancel = !this.IntScanDocument(scanProfile);
        }

        /// <summary>Set when the last scan found no scanner to open.</summary>
        public bool HasDeviceError { get; private set; }

        /// <summary>Scans with the profile and writes the pages scanned into fileName (TIFF).</summary>
        public void StartTwain(string fileName, string scanProfile)
        {
            // Unlike ScanDocument, this publishes no GUI access event before scanning.
            this.Cancel = !this.IntScanDocument(scanProfile);
            // With no pages, nothing is written, and IsScanned then reports false for the file.
            if (DocumentProcessor.PageCount > 0)
                DocumentProcessor.SaveTiff(fileName, string.Empty, false, 100);
        }

        /// <summary>
        /// A zero-length file counts as not scanned.
        /// </summary>
        public bool IsScanned(string fileName) => File.Exists(fileName) && new FileInfo(fileName).Length > 0;

        private bool IntScanDocument(string scanProfile)
        {
            HasDeviceError = false;
            // A fresh processor keeps pages from a previous scan out of this one.
            DocumentProcessor = new DocumentProcessor();
            DocumentProcessor.Config = DesktopClientMainViewModel._configure;
            // The folder passed is the assembly's directory, combined with TargetFolder when that
            // setting is not empty.
            TWIPHelper.SafeUsing(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location) ?? string.Empty, string.IsNullOrEmpty(_inputSettings.TargetFolder)? string.Empty: _inputSettings.TargetFolder), (Twain32 twain) =>
            {
                try
                {
                    twain.OpenDSM();
                    // The page handler is attached only after the data source manager has opened.
                    twain.EndXfer += Twain_EndXfer;
                }
                catch (InvalidOperationException)
                {
                    // Reaching this catch means OpenDSM or the handler attach threw
                    // InvalidOperationException. The Stopped and GUI release events are published
                    // here directly, because the finally below belongs to the later try.
                    HasDeviceError = true;
                    ShowNoScannerFound();
                    _eventAggregator.PublishOnUIThreadAsync(new GuiAccessEvent(false));
                    _eventAggregator.PublishOnUIThreadAsync(new ScanStateChangedEvent(ScanStateChangedEvent.ScanState.Stopped));
                    return;
                }
                _eventAggregator.PublishOnUIThreadAsync(new ScanStateChangedEvent(ScanStateChangedEvent.ScanState.Scanning));
                try
                {
                    // With DefaultOrScanProfiles off, the user always picks a source. With it on,
                    // the source is opened by the configured name, or picked by the user when no
                    // name is set. Cancelling the picker returns, but the finally still runs.
                    if (!_inputSettings.DefaultOrScanProfiles)
                    {
                        if (!twain.SelectSource())
                        {
                            return;
                        }
                    }
                    else if (!string.IsNullOrEmpty(_inputSettings.TwainSource))
                    {
                        twain.OpenDataSource(_inputSettings.TwainSource);
                    }
                    else if (!twain.SelectSource())
                    {
                        return;
                    }

                    // The driver UI is hidden only with profiles on, legacy multi-page scanning
                    // off for this source, and SuppressDriverUi set. Otherwise the driver's own
                    // dialog is shown.
                    if (_inputSettings.DefaultOrScanProfiles && !_inputSettings.MultiPageScanningLegacy(_inputSettings.TwainSource) && _inputSettings.SuppressDriverUi)
                    {
                        _eventAggregator.PublishOnUIThreadAsync(new GuiAccessEvent(true, Language.Instance.MainWindow9Session3Scanning1));
                        twain.ShowUI = false;
                        if (_inputSettings.UseDeviceCapabilities)
                        {
                            SetScanCapabilities(twain);
                        }
                        else
                        {
                            SetProfile(scanProfile);
                        }
                        twain.Acquire();
                        // Returning here still runs the finally, which closes the source and
                        // publishes Stopped.
                        return;
                    }
                    twain.ShowUI = true;
                    twain.Acquire();
                }
                finally
                {
                    // Runs after a normal acquire, a cancelled picker, or an exception from
                    // Acquire. Exceptions are not caught, so they propagate after the events are
                    // sent.
                    twain.CloseDataSource();
                    _eventAggregator.PublishOnUIThreadAsync(new GuiAccessEvent(false));
                    _eventAggregator.PublishOnUIThreadAsync(
                        new ScanStateChangedEvent(ScanStateChangedEvent.ScanState.Stopped));
                }
            });
            // Every path through this method returns true.
            return true;
        }

        // Apart from the scan, so the scan runs where no message box can be loaded.
        private static void ShowNoScannerFound()
        {
            MessageBox.Show(Language.Instance.MainWindow2Session3Find0Screens, LanguageWindowsCommon.Instance.WarningError, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Each capability is set in its own try, so a value that Enum.Parse or double.Parse
        /// rejects skips only that capability. The resolution is parsed with the current culture,
        /// and the same value is used for X and Y.
        /// </summary>
        private void SetScanCapabilities(Twain32 twainCallback)
        {
            try
            {
                if (!string.IsNullOrEmpty(_inputSettings.ScanSize))
                {
                    SetScanCapability(twainCallback, TwCap.SupportedSizes, (TwSS)Enum.Parse(typeof(TwSS), _inputSettings.ScanSize));
                }
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                if (!string.IsNullOrEmpty(_inputSettings.ScanResolution))
                {
                    SetScanCapability(twainCallback, TwCap.XResolution, double.Parse(_inputSettings.ScanResolution));
                    SetScanCapability(twainCallback, TwCap.YResolution, double.Parse(_inputSettings.ScanResolution));
                }
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                if (!string.IsNullOrEmpty(_inputSettings.ScanOrientation))
                {
                    SetScanCapability(twainCallback, TwCap.Orientation, (TwOR)Enum.Parse(typeof(TwOR), _inputSettings.ScanOrientation));

                }
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                // Duplex mode is applied only when the automatic document feeder is in use.
                if (!string.IsNullOrEmpty(_inputSettings.ScanSides) && _inputSettings.UseADF)
                {
                    SetScanCapability(twainCallback, TwCap.Duplex, (TwDX)Enum.Parse(typeof(TwDX), _inputSettings.ScanSides));
                }
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                if (!string.IsNullOrEmpty(_inputSettings.ScanColor))
                {
                    SetScanCapability(twainCallback, TwCap.IPixelType, (TwPixelType)Enum.Parse(typeof(TwPixelType), _inputSettings.ScanColor));

                }
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                if (!string.IsNullOrEmpty(_inputSettings.ScanType))
                {
                    SetScanCapability(twainCallback, TwCap.ImageFileFormat, (TwFF)Enum.Parse(typeof(TwFF), _inputSettings.ScanType));
                }
            }
            catch (Exception)
            {
                // ignored
            }

            try
            {
                // DuplexEnabled is always set to UseADF, even when ScanSides is empty.
                SetScanCapability(twainCallback, TwCap.DuplexEnabled, _inputSettings.UseADF);
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Only sources listed in KyoceraTwainProfiles get a profile. Single throws when zero or
        /// several profiles share the name. That exception is swallowed, and the scan then runs
        /// without a profile.
        /// </summary>
        private void SetProfile(string scanProfile)
        {
            try
            {
                if (!TwainProfileManager.KyoceraTwainProfiles.Keys.Contains(_inputSettings.TwainSource))
                {
                    return;
                }
                var profile = TwainProfileManager.KyoceraTwainProfiles[_inputSettings.TwainSource]
                    .Single(p => p.ProfileName == scanProfile);
                SetScanProfile(profile);
            }
            catch
            {
                // ignored
            }
        }

        /// <summary>
        /// The image is disposed right after PageScanned returns, so it must not be used
        /// afterwards.
        /// </summary>
        private void Twain_EndXfer(object sender, Twain32.EndXferEventArgs e)
        {
            DocumentProcessor.PageScanned(e.Image, false);
            e.Image.Dispose();
            e.Cancel = Cancel;
        }
    }
}
