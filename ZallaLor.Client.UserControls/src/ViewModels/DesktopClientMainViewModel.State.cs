using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;
using ZallaLor.Client.Settings;
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.UserControls.ViewModels
{
    // State and names the pieces read as the class's own, written from their callers.
    public partial class DesktopClientMainViewModel
    {
        // The profile in use is the one the profile settings hold as selected.
        private QualetoProfileBase SelectedProfile
        {
            get => _profilesSettings.SelectedProfile;
            set => _profilesSettings.SelectedProfile = value;
        }

        private QualetoProfileBase CurrentProfile
        {
            get => SelectedProfile;
            set => SelectedProfile = value;
        }

        private QualetoProfileBase GetCurrentProfile() => SelectedProfile;

        // The thumbnail the compare view opens: the selected composition page.
        private ThumbnailViewModelBase SelectedItem => SelectedCompositionThumbnail;

        // Turns of the preview in degrees (the rotate buttons add or take 90).
        private int PreviewImageRotation { get; set; }

        private bool _isSaving;
        public bool IsSaving
        {
            get => _isSaving;
            set { _isSaving = value; NotifyOfPropertyChange(() => IsSaving); }
        }

        // The captured images under the names LoadSignatures and Capture* use; the view shows them as *Image,
        // and the "Add ..." texts while they are not captured.
        private BitmapImage Signature { get => SignatureImage; set => SignatureImage = value; }
        private BitmapImage Initials { get => InitialsImage; set => InitialsImage = value; }
        private BitmapImage Stamp { get => StampImage; set => StampImage = value; }
        private bool SignatureNotCaptured { get => SignatureTextVisibility; set => SignatureTextVisibility = value; }
        private bool InitialsNotCaptured { get => InitialsTextVisibility; set => InitialsTextVisibility = value; }
        private bool StampNotCaptured { get => StampTextVisibility; set => StampTextVisibility = value; }

        private static class SigningHelper
        {
            public static void DeleteSignature(string path) => File.Delete(path);
        }

        // The lists and the selection under the names .ExportScanPreview reads.
        private BindableCollection<ThumbnailViewModel> ThumbnailViewModels => Thumbnails;
        private BindableCollection<ThumbnailViewModel> SelectedThumbnailViewModels => SelectedThumbnails;
        private BindableCollection<CompositionThumbnailViewModel> CompositionThumbnailViewModels => CompositionThumbnails;
        private BindableCollection<CompositionThumbnailViewModel> SelectedCompositionThumbnailViewModels => SelectedCompositionThumbnails;
        private DocumentManager DocumentManager => _documentManager;
        private void NotifyCompositionThumbnailsChanged() => NotifyOfPropertyChange(() => CompositionThumbnails);
        private void SetPreviewImage(int angle, bool cumulative, Bitmap image) => RotateFlipPreviewImage(angle, cumulative, image);

        // Layouts: the user's own file (ZallaLor.Client.Common's Layout.config); the default one is a profile's layout file, a path
        // passed, or ZallaLor.Client.Common's DefaultLayout.config. A reset drops the user's file and loads the default.
        private static string GetLayoutPath() => ZallaLor.Client.Common.Constants.DesktopClientLayoutFileName;
        private static class ExecutionContextProvider { public static string GetLayoutPath() => ZallaLor.Client.Common.Constants.DesktopClientLayoutFileName; }

        private void LoadDefaultLayout(string profileOrPath) =>
            LoadDock(File.Exists(profileOrPath) ? profileOrPath
                : _profilesSettings.QualetoProfiles.FirstOrDefault(p => p.ProfileName == profileOrPath)?.LayoutFileName
                  ?? ZallaLor.Client.Common.Constants.DesktopClientDefaultLayoutFileName);

        private void OnResetScreenLayout(string layoutPath)
        {
            File.Delete(layoutPath);
            LoadDefaultLayout(null);
        }

        // The title of the save messages and the client's temp folder (ZallaLor.Client.Common's).
        private static string ProductName => Properties.Resources.ApplicationTitle;
        private sealed class ZallaLorPaths
        {
            public static ZallaLorPaths Instance { get; } = new ZallaLorPaths();
            public string TempClientFolder => ZallaLor.Client.Common.Constants.TempFolder;
        }

        // What the composition commands may act on: the selected pages, or all pages when none is selected.
        private bool CompositionThumbnailsSelected => SelectedCompositionThumbnails.Any();
        private bool CompositionThumbnailsSelectedOrAllInComposition => CompositionThumbnailsSelected || CompositionThumbnails?.Any() == true;

        // The licence holder last read from the licence (its Pro flag and features).
        private Qualeto.CSCommon.Licensing.LicenseHolderDto LicenseTypeDto { get; set; }

        // The capture buttons' texts.
        private string _captureSignatureText, _captureInitialText, _captureStampText;
        public string CaptureSignatureText { get => _captureSignatureText; set { _captureSignatureText = value; NotifyOfPropertyChange(() => CaptureSignatureText); } }
        public string CaptureInitialText { get => _captureInitialText; set { _captureInitialText = value; NotifyOfPropertyChange(() => CaptureInitialText); } }
        public string CaptureStampText { get => _captureStampText; set { _captureStampText = value; NotifyOfPropertyChange(() => CaptureStampText); } }

        // A failed upload is logged and shown over the main window.
        private Task HandleUploadException(Exception exception)
        {
            Logger.Error(exception);
            SafeExecuter.ShowMessageBox(Properties.Resources.ApplicationTitle, exception, Owner, null);
            return Task.CompletedTask;
        }

        // The composition list shows its pages' new thumbnails.
        private void UpdateThumbnails() => NotifyOfPropertyChange(() => CompositionThumbnails);

        // .Startup's start: the preview shown again, the composition list refreshed, the view attached.
        private Task DisplayImageViewAsync(ThumbnailViewModelBase last) => LoadPreviewImageAsync(last);
        private void RefreshCompositionThumbnails() => UpdateThumbnails();
        private bool IsViewReady() => GetView() != null;

        // A scan that gave no document.
        private sealed class ScanningException : Exception
        {
            public ScanningException(string message) : base(message) { }
        }

        // The camera window .DropAndSaveAs opens is the one .Startup opens (created once, from the container).
        private CameraViewModel CameraScan => _cameraViewModel ??= IoC.Get<ICameraScreen>() as CameraViewModel;

        // Documents waiting to be saved; the info line tells how many.
        private readonly List<Document> DocumentQueue = new();
        public string InfoMessage => DocumentQueue.Count == 0 ? string.Empty : DocumentQueue.Count.ToString();

        // Texts the save checks show by number: no numbered text table exists, so each shows the text it passes.
        private static class ResourceReader
        {
            public static string GetResourceString(int id, string text) => text;
        }

        // The status bar tabs the workspace writes (1, 3, 5 and 9 are the server, templates, upload and download tabs).
        private enum StatusbarSection { Uploading = 5, DocumentName = 6, PageCount = 7, Uploaded = 8 }

        // Where the captured signature, initials and stamp images stand: the client cache the toolbox controls read.
        private static class DesktopClientApplicationReuseSettings
        {
            public static string SignatureImageFilename => SettingsHelper.PortalCachePath("sign.png");
            public static string InitialsImageFilename => SettingsHelper.PortalCachePath("sign-p.png");
            public static string StampImageFilename => SettingsHelper.PortalCachePath("stamp.png");
        }

        // The workspace's captions: a capture button reads "Add ..." until its image exists.
        private static class DesktopClientMainPage
        {
            public static string CaptureSignature => Properties.Resources.AddSignatureCaption;
            public static string CapturedSignature => Properties.Resources.Signature;
            public static string CaptureInitial => Properties.Resources.AddInitialsCaption;
            public static string CapturedInitial => Properties.Resources.Initials;
            public static string CaptureStamp => Properties.Resources.AddStampCaption;
            public static string CapturedStamp => Properties.Resources.Stamp;
            public static string PageCount => Properties.Resources.DocumentName;
            public static string StatusBarPages => Properties.Resources.Pages;
        }
    }
}
