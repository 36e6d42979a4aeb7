/*
 * Routes toolbar commands, camera results, drag-and-drop and screen captures into the main desktop
 * client's documents. Toolbar button events are dispatched by kind to scanning, profile switching,
 * camera, open or clear actions. Files from the camera or a file drop go to the document manager,
 * while dropped document or thumbnail lists open the document viewer or compare view. A screen
 * region between stored start and end points is cropped from Screenshot, saved to the temp folder
 * and shown in the compare view.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Caliburn.Micro;
using ZallaLor.Client.Settings;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Properties;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        /// <summary>
        /// Does nothing unless the camera left a file path and a profile is active; otherwise the
        /// captured file becomes the selected document.
        /// </summary>
        private async void OnCameraViewDeactivated()
        {
            if (string.IsNullOrEmpty(_cameraViewModel.FilePath) || CurrentProfile == null)
            {
                return;
            }

            if (CurrentProfile.OpenInDocumentViewer)
            {
                // The document viewer takes a list, so the single camera document is wrapped in a
                // one-element list.
                var documents = new List<Document>();
                documents.Add(_documentManager.AddDocument(_cameraViewModel.FilePath, FileSource.Camera, true, _thumbnailScale));
                SelectedDocument = documents[0];
                await OpenDocumentViewerAsync(documents);
            }
            else
            {
                SelectedDocument = _documentManager.AddDocument(_cameraViewModel.FilePath, FileSource.Camera, true, _thumbnailScale);
            }
        }

        /// <summary>
        /// Returns true only when the web service reports a valid license. If server information is
        /// already loaded, the license is read directly; otherwise settings are reset behind a busy
        /// indicator first, and any exception is logged, shown and yields false.
        /// </summary>
        private async Task<bool> CheckWebServerLicenseAsync()
        {
            if (_webService?.ServerInformation != null)
            {
                if (_webService?.HasValidLicense() == true)
                {
                    return true;
                }

                MessageService.Instance.ShowMessage(Resources.WebServerLicenseInvalid, null, null);
                return false;
            }

            try
            {
                await _eventAggregator.PublishOnUIThreadAsync(new SetShowBusyEvent(true, Resources.CheckingWebServerLicense));

                if (_webService != null)
                {
                    await _webService.ResetSettingsChanged(false);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e.GetFullExceptionDetails());
                MessageService.Instance.ShowMessage(e.GetFullExceptionDetails(), null, null);
                return false;
            }
            finally
            {
                // Runs on every path through the try, including the early false return, so the
                // busy indicator is always cleared.
                await _eventAggregator.PublishOnUIThreadAsync(new SetShowBusyEvent(false));
            }

            if (_webService?.HasValidLicense() != null && _webService?.HasValidLicense() == true)
            {
                return true;
            }

            MessageService.Instance.ShowMessage(Resources.WebServerLicenseInvalid, null, null);
            return false;
        }

        /// <summary>
        /// Checks dropped data in order: a Document list opens the viewer, a ThumbnailViewModel
        /// list opens the compare view, and anything else refreshes the compare page.
        /// </summary>
        private async void OnPreviewDrop(object obj)
        {
            if (obj is DragEventArgs eventArgs)
            {
                var data = eventArgs.Data.GetData(typeof(Document)) as List<Document>;
                if (data != null)
                {
                    await OpenDocumentViewerAsync(data);
                    return;
                }

                var viewModel = eventArgs.Data.GetData(typeof(ThumbnailViewModel)) as List<ThumbnailViewModel>;
                if (viewModel != null)
                {
                    await OpenCompareViewAsync(viewModel);
                }
                else
                {
                    // The one-tick delay lets the drop finish before UpdateComparePage runs back on
                    // the UI context.
                    await Task.Delay(1).ContinueWith(t => UpdateComparePage(), TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
        }

        /// <summary>
        /// Divides the drag points by DpiScale to reach screenshot pixels, and uses Min and Abs so
        /// any drag direction works; start (300,200) and end (100,50) at scale 1 give left 100, top
        /// 50, width 200, height 150.
        /// </summary>
        private async void CaptureScreenshot()
        {
            var top = Math.Min(_startY / DpiScale, _endY / DpiScale);
            var left = Math.Min(_startX / DpiScale, _endX / DpiScale);
            var height = Math.Abs(_startY / DpiScale - _endY / DpiScale);
            var width = Math.Abs(_endX / DpiScale - _startX / DpiScale);

            if (width == 0 || height == 0)
            {
                return;
            }

            // Trims the overhang so the clone rectangle stays inside the bitmap: left 100, width
            // 200 on a 250-wide screenshot cuts width by 50 to 150.
            if (left + width > Screenshot.Width)
            {
                width -= Math.Abs(Screenshot.Width - (left + width));
            }

            if (top + height > Screenshot.Height)
            {
                height -= Math.Abs(Screenshot.Height - (top + height));
            }

            var croppedImage = Screenshot.Clone(new Rectangle((int)left, (int)top, (int)width, (int)height), PixelFormat.Format32bppArgb);

            if (CropAreaVisibility == Visibility.Hidden || width == 0 || height == 0)
            {
                MessageService.Instance.ShowMessage(Resources.NoCaptureAreaSelected, Resources.ScreenCapture, null);
                return;
            }

            // The name is formatted with the current tick count, and the file lands in the
            // client's temp folder.
            var fileName = string.Format(StringResources.GetString(38183), DateTime.Now.Ticks);
            var filePath = ClientSettings.TempFolderPath + StringResources.GetString(38179) + fileName + StringResources.GetString(38205);
            croppedImage.Save(filePath);

            var document = new Document(filePath, _eventAggregator, _thumbnailScale);
            await OpenCompareViewAsync(document.Thumbnails);

            // The bitmap is disposed only after the saved file has been loaded into the compare
            // view, and the crop area is then hidden.
            croppedImage?.Dispose();
            CropAreaVisibility = Visibility.Hidden;
        }

        /// <summary>
        /// The drop is refused when the camera check fails. Only file-drop data is handled:
        /// directories go through AddDirectory, and plain files are added one by one as dropped
        /// documents.
        /// </summary>
        public async void OnDropped(object obj)
        {
            if (!await CameraSettings.CheckCameraAsync())
            {
                return;
            }

            if (obj is DragEventArgs eventArgs && eventArgs.Data.GetDataPresent(DataFormats.FileDrop))
            {
                var files = (string[])eventArgs.Data.GetData(DataFormats.FileDrop);
                if (files == null)
                {
                    return;
                }

                foreach (var file in files)
                {
                    var attributes = File.GetAttributes(file);
                    if (attributes.HasFlag(FileAttributes.Directory))
                    {
                        AddDirectory(file);
                    }
                    else
                    {
                        _documentManager.AddDocument(file, FileSource.Dropped, true, _thumbnailScale);
                    }
                }
            }
        }

        /// <summary>
        /// Ignores events this view model sent itself, and throws for any button kind not listed.
        /// Scan and SwitchProfile cast CommandParameter to string. ScanAbort and Abort only set
        /// cancel flags for work that is already running.
        /// </summary>
        public async void Handle(ToolbarButtonEvent message)
        {
            if (message.Sender == this)
            {
                return;
            }

            switch (message.PressedButton)
            {
                case ToolbarButtonEvent.Button.Scan:
                    await ScanAsync((string)message.CommandParameter);
                    break;
                case ToolbarButtonEvent.Button.ScanAbort:
                    if (_twain != null)
                    {
                        _twain.Cancel = true;
                    }
                    break;
                case ToolbarButtonEvent.Button.Abort:
                    _abortComposition = true;
                    break;
                case ToolbarButtonEvent.Button.Clear:
                    ClearDocuments();
                    break;
                case ToolbarButtonEvent.Button.SwitchProfile:
                    SwitchProfile((string)message.CommandParameter);
                    break;
                case ToolbarButtonEvent.Button.Camera:
                    await OpenCameraView();
                    break;
                case ToolbarButtonEvent.Button.Open:
                    await OpenFileAsync();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Returns the name of the first drive whose root prefixes the path, ignoring case, so
        /// "c:\data" matches "C:\"; a null path or no match gives null.
        /// </summary>
        private string GetDrive(string directoryName)
        {
            return DriveInfo.GetDrives().FirstOrDefault(drive => directoryName?.StartsWith(drive.Name, StringComparison.OrdinalIgnoreCase) == true)?.Name;
        }
    }
}
