/*
 * Drives a camera capture window. The capture devices are listed once, when the instance is
 * created, and the aggregator-taking constructor subscribes the view model to events. FilePath
 * goes from null at construction to an empty string when the view loads. On close, DialogResult
 * reports whether something set it to a non-empty path, and ImageHasBeenSent is set. Attaching a
 * view with no devices fails, and loading one restricts the hosting window and titles it with the
 * application name.
 */
using Caliburn.Micro;
using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Telerik.Windows.Controls;
using Telerik.Windows.MediaFoundation;
using ZallaLor.Client.UserControls.Interfaces;
using Image = System.Windows.Controls.Image;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public class CameraViewModel : Screen, ICameraScreen
    {
        private const string DisplayNameFormat = "{0}";

        public ReadOnlyCollection<MediaFoundationDeviceInfo> CameraSources { get => _cameraSources; }

        /// <summary>
        /// The list is read once in the field initializer, so a device plugged in later is not
        /// listed by this instance.
        /// </summary>
        private readonly ReadOnlyCollection<MediaFoundationDeviceInfo> _cameraSources = MediaFoundationCaptureDevice.GetDeviceInfos();
        private MediaFoundationDeviceInfo _selectedSource;
        private IEventAggregator _eventAggregator;
        private string _filePath;

        public CameraViewModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;

            // Subscribing needs the aggregator, so an instance made with the parameterless
            // constructor is not subscribed.
            _eventAggregator.Subscribe(this);

            FilePath = null;
        }

        public CameraViewModel()
        {
        }

        public string FilePath { get => _filePath; set => _filePath = value; }

        // How the capture is taken: as from a flatbed, which side of the page.
        public bool ScannerFlatBedMode { get; set; }
        public int ScanSide { get; set; }

        public bool IsClosed { get; set; }

        /// <summary>Set when the view closes: whether a picture was taken.</summary>
        public bool? DialogResult { get; set; }

        /// <summary>Whether the picture taken is handed on; once the view has closed nothing more comes.</summary>
        public bool ImageHasBeenSent { get; set; }

        /// <summary>Forgets the picture taken last, so the next capture starts empty.</summary>
        public void RemoveEmbeddedBarcodeTaggingDocument()
        {
            FilePath = null;
            ImageHasBeenSent = false;
        }

        /// <summary>Lets go of the camera.</summary>
        public void CleanUpDevice()
        {
            SelectedSource = null;
        }

        protected override void OnDeactivate(bool close)
        {
            base.OnDeactivate(close);
            // Deactivating without closing leaves DialogResult and ImageHasBeenSent as they were.
            if (!close)
                return;
            // Both null and the empty string set in OnViewLoaded count as no picture, giving
            // false.
            DialogResult = !string.IsNullOrEmpty(FilePath);
            ImageHasBeenSent = true;
        }

        /// <summary>Without a capture device the window is not shown: the workspace tells that no camera was found.</summary>
        protected override void OnViewAttached(object view, object context)
        {
            if (CameraSources.Count == 0)
                throw new InvalidOperationException("NoCameraFound");
        }

        public MediaFoundationDeviceInfo SelectedSource
        {
            get => _selectedSource;
            set
            {
                _selectedSource = value;
                NotifyOfPropertyChange(() => SelectedSource);
            }
        }

        /// <summary>
        /// A new Image is built from Camera.ico in the resources' images directory on every read.
        /// Any exception while building it yields null instead.
        /// </summary>
        public Image Icon
        {
            get
            {
                try
                {
                    BitmapImage bitmap = new BitmapImage(new Uri(ZallaLor_Resources.ImagesDirectoryPath + @"/Camera.ico", UriKind.Absolute));

                    Image img = new Image();

                    img.Source = bitmap;

                    return img;
                }
                catch
                {
                    return null;
                }
            }
        }

        protected override void OnViewLoaded(object view)
        {
            // This clears any path left from an earlier use each time the view loads.
            FilePath = string.Empty;

            // The window is found by walking up from the view; when none is found, nothing is
            // restricted.
            System.Windows.Window window = (view as ContentControl).ParentOfType<System.Windows.Window>();

            if (window != null)
            {
                WindowBehaviors.SetIsRestricted(window, true);
            }

            // DisplayNameFormat only wraps the application name, so the title is that name as it
            // stands.
            DisplayName = string.Format(DisplayNameFormat, ZallaLor_Resources.ApplicationName);
        }

        private static string CameraCaption { get => ZallaLor_Resources.Camera; }
        public string CameraSnapshotFilePrefix { get => ZallaLor_Resources.CameraSnapshotFilePrefixName; }
        public string SelectCameraCaption { get => ZallaLor_Resources.SelectCamera; }
    }
}
