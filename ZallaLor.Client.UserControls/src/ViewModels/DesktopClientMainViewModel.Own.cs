using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using Qualeto.CSCommon.Licensing;
using Telerik.Windows.Controls;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.ViewModels.Toolbox;
using ZallaLor.Ui.Common.Virtualization.Providers.Tools;
using ZallaLor.WebService.Json.Dto;
using ZallaLor.Ui.Common.Types;
using License = Norvedor.Licensing.Types.License;
using LicenseDataSource = Norvedor.Licensing.Types.LicenseDataSource;

namespace ZallaLor.Client.UserControls.ViewModels
{
    // The class's own members the pieces read and none holds, written from their callers.
    public partial class DesktopClientMainViewModel
    {
        // The tool panel of the active tool; each tool button starts it anew.
        public ToolboxViewModel ToolboxViewModel { get; private set; }
        private static ToolboxViewModel GetNewToolboxViewModel() => new();
        private static ToolboxViewModel GetNewUploadToolboxViewModel() => new();
        private static ToolboxViewModel GetNewDocumentPanelAnnotationToolboxViewModel() => new();

        // The docking the constructor makes; the view's MainDock replaces it once loaded (OnViewLoaded).
        public RadDocking Dock { get; private set; }

        // The Crop button: the preview is cut to the selection box drawn on it (SetSelectionBox), mapped onto the image.
        public void Crop(object o)
        {
            if (_tempPreviewImage == null)
                return;
            var area = RectangleScaler.ScaleToImage(System.Drawing.Rectangle.FromLTRB(_startX, _startY, _endX, _endY),
                _tempPreviewImage.Height, _tempPreviewImage.Width, previewHeight, previewWidth);
            if (area.Width <= 0 || area.Height <= 0)
                return;
            PreviewImage = _tempPreviewImage.Clone(area, _tempPreviewImage.PixelFormat);
            SelectionBoxVisibility = Visibility.Hidden;
        }

        // Escape drops the selection box (the view's own key handler does the Ctrl shortcuts).
        private void DoKeyUp(object o)
        {
            if (o is System.Windows.Input.KeyEventArgs { Key: System.Windows.Input.Key.Escape })
                SelectionBoxVisibility = Visibility.Hidden;
        }

        // What the document and composition commands may act on.
        private bool DocumentsSelected => SelectedDocuments.Any();
        private bool DocumentsAvailable => Documents.Any();
        private bool CompositionAvailable => CompositionThumbnails?.Any() == true;

        // Deleted selections, newest last; undo restores the composition and empties it.
        private readonly List<IEnumerable<CompositionThumbnailViewModel>> ThumbnailsTrash = new();
        private bool TrashAvailable => ThumbnailsTrash.Any();

        // The document and output lines of the status bar (tabs 6 and 7: name and page count of the documents).
        private void SetDocumentInfo(ICollection<Document> documents) =>
            _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.DocumentName, Properties.Resources.Documents, documents.Count.ToString()));

        private void SetOutputInfo(ICollection<Document> documents) =>
            _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.PageCount, DesktopClientMainPage.StatusBarPages, documents.Sum(d => d.Thumbnails.Count).ToString()));

        // The panes are docked in the layout the user saved last, else in the default one.
        private void SetupDockingInfo()
        {
            if (System.IO.File.Exists(GetLayoutPath()))
                LoadDock(GetLayoutPath());
            else
                LoadDefaultLayout(SelectedProfile?.ProfileName);
        }

        // The template last chosen (the static name kept across instances) is chosen again.
        private void SetSelectedQualetoTemplate()
        {
            var template = QualetoTemplates?.FirstOrDefault(t => t.TemplateName == _selectedTemplateName);
            if (template != null)
                SelectedQualetoTemplate = template;
        }

        // How long the preview waits after a change before it tells the viewer (ms).
        private const int PreviewImageChangeMessageInterval = 300;

        private ObservableCollection<string> _qualetoOcrProfiles;
        public ObservableCollection<string> QualetoOcrProfiles { get => _qualetoOcrProfiles; set => Set(ref _qualetoOcrProfiles, value); }

        public ObservableCollection<QualetoProfileBase> QualetoProfiles => new(_profilesSettings.QualetoProfiles);

        // The camera button shows when the input method is the camera.
        public Visibility IsCameraEnabled => _inputSettings?.InputMethodIsCamera == true ? Visibility.Visible : Visibility.Collapsed;

        // The mask editor over the preview; while it shows, rotate/flip act on it instead of the pages.
        private bool _operationMaskEditorVisible;
        public bool OperationMaskEditorVisible { get => _operationMaskEditorVisible; set => Set(ref _operationMaskEditorVisible, value); }
        public bool CompositionOperationMaskEditorVisible => OperationMaskEditorVisible && SelectedCompositionThumbnail != null;

        // The bottom panel tells how many pages the change touched and the composition's page count; the composition
        // buttons' guards are read again.
        private void SetCompositionBottomPanelDetails(IList thumbnails)
        {
            if (thumbnails == null)
                return;
            UpdateMainCompositionToolbox();
            _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.PageCount, DesktopClientMainPage.StatusBarPages,
                $"{thumbnails.Count}/{CompositionThumbnails?.Count ?? 0}"));
        }

        public bool ThumbnailViewLoaded { get; private set; }

        // Once the view is there, the documents pane follows the profile and every binding is read again.
        private void ConfigureScreenElements()
        {
            HideDocumentPane = SelectedQualetoProfile?.HideDocumentPane == true ? Visibility.Collapsed : Visibility.Visible;
            Refresh();
        }

        // Each pane a layout save writes is tagged (LayoutSavingCommandExecute); the user's layout is written when the
        // workspace closes, unless the profile keeps its layout.
        private void SubscribeToLayoutSerialization()
        {
            if (_dock != null)
            {
                _dock.ElementLayoutSaving -= OnElementLayoutSaving;
                _dock.ElementLayoutSaving += OnElementLayoutSaving;
            }
            Deactivated -= SaveLayoutOnClose;
            Deactivated += SaveLayoutOnClose;
        }

        private void OnElementLayoutSaving(object sender, LayoutSerializationEventArgs e) => LayoutSavingCommandExecute(e);

        private void SaveLayoutOnClose(object sender, DeactivationEventArgs e)
        {
            if (e.WasClosed && SelectedProfile?.SaveLayoutOnExit != false)
                SaveLayout(GetLayoutPath());
        }

        // Captured signature/stamp/initials data of the page shown ("yes" when the page holds data), and the camera's image.
        private dynamic _stampSource, _signatureSource, _initialsSource, _camSource;
        public dynamic StampSource { get => _stampSource; set { _stampSource = value; NotifyOfPropertyChange(); } }
        public dynamic SignatureSource { get => _signatureSource; set { _signatureSource = value; NotifyOfPropertyChange(); } }
        public dynamic InitialsSource { get => _initialsSource; set { _initialsSource = value; NotifyOfPropertyChange(); } }
        public dynamic CamSource { get => _camSource; set { _camSource = value; NotifyOfPropertyChange(); } }

        private string _tempImageWidth, _tempImageHeight;
        public string TempImageWidth { get => _tempImageWidth; set => Set(ref _tempImageWidth, value); }
        public string TempImageHeight { get => _tempImageHeight; set => Set(ref _tempImageHeight, value); }

        // Dates of the licence as the info page shows them.
        private const string DateFormat = "d";

        // Progress of the bulk page operations.
        private bool _isInProgress, _isRemovingDocuments, _isCompositionMode, _isMultiScan;
        private string _progressMessage, _selectedProfileName;
        public bool IsInProgress { get => _isInProgress; set => Set(ref _isInProgress, value); }
        public string ProgressMessage { get => _progressMessage; set => Set(ref _progressMessage, value); }
        public bool IsRemovingDocuments { get => _isRemovingDocuments; set => Set(ref _isRemovingDocuments, value); }
        public bool IsCompositionMode { get => _isCompositionMode; set => Set(ref _isCompositionMode, value); }
        // True while the camera dialog runs (the settings stay locked).
        public bool IsMultiScan { get => _isMultiScan; set => Set(ref _isMultiScan, value); }
        public string SelectedProfileName { get => _selectedProfileName; set => Set(ref _selectedProfileName, value); }

        private Visibility _thumbnailsVisibility = Visibility.Visible, _profilesVisibility = Visibility.Hidden;
        public Visibility ThumbnailsVisibility { get => _thumbnailsVisibility; set => Set(ref _thumbnailsVisibility, value); }
        public Visibility ProfilesVisibility { get => _profilesVisibility; set => Set(ref _profilesVisibility, value); }

        // After the camera dialog the hot folders are watched again and the settings unlock.
        private void RunWatchers(bool isCancel)
        {
            IsMultiScan = false;
            StartWatchers();
        }

        // The profile list is read again from the settings.
        private void ReloadProfiles()
        {
            NotifyOfPropertyChange(() => QualetoProfiles);
            SelectedProfileName = SelectedProfile?.ProfileName;
        }

        // A signature, stamp or initials was captured: the toolbox shows the new images.
        private void InitializeToolbox() => LoadSignatures();

        // The selection box and what depends on it are shown anew.
        private void RefreshSelectionBox()
        {
            NotifyOfPropertyChange(nameof(SelectionBoxVisibility));
            NotifyOfPropertyChange(() => CanCrop);
        }

        // The composition list as the view shows it (sorted/filtered view over CompositionThumbnails).
        private ICollectionView CompositionThumbnailsView => CollectionViewSource.GetDefaultView(CompositionThumbnails);

        // A page of the given kind (blank, splitter) made from a page and put in front of it.
        private void CreateCompositionThumbnailViewModel(CompositionThumbnailViewModel source, CompositionType type)
        {
            var thumbnail = new CompositionThumbnailViewModel(source) { CompositionType = type };
            CompositionThumbnails.Insert(CompositionThumbnails.IndexOf(source), thumbnail);
        }

        // The preview's size steps the ribbon toggles: one is on at a time, each shows the page at its scale.
        private string _screenExpansion = nameof(IsScreenFullExpanded);
        public bool IsScreenCollapsed => _screenExpansion == nameof(IsScreenCollapsed);
        public bool IsScreenHalfExpanded => _screenExpansion == nameof(IsScreenHalfExpanded);
        public bool IsScreenExpanded => _screenExpansion == nameof(IsScreenExpanded);
        public bool IsScreenFullExpanded => _screenExpansion == nameof(IsScreenFullExpanded);
        public bool IsScreen200PercentExpanded => _screenExpansion == nameof(IsScreen200PercentExpanded);
        public void OnScreenCollapsed(object o) => SetScreenExpansion(nameof(IsScreenCollapsed), 0.25);
        public void OnScreenHalfExpanded(object o) => SetScreenExpansion(nameof(IsScreenHalfExpanded), 0.5);
        public void OnScreenExpanded(object o) => SetScreenExpansion(nameof(IsScreenExpanded), 0.75);
        public void OnScreenFullExpanded(object o) => SetScreenExpansion(nameof(IsScreenFullExpanded), 1);
        public void OnScreen200PercentExpanded(object o) => SetScreenExpansion(nameof(IsScreen200PercentExpanded), 2);

        private void SetScreenExpansion(string name, double scale)
        {
            _screenExpansion = name;
            PreviewZoomScale = scale;
            Refresh();
        }

        // The page selected in the document view and its number.
        private object _selectedImage;
        private int _activePageNumber;
        public object SelectedImage { get => _selectedImage; set => Set(ref _selectedImage, value); }
        public int ActivePageNumber { get => _activePageNumber; set => Set(ref _activePageNumber, value); }

        // The web server is asked (connecting when needed); its answer carries the licence: valid only when the server
        // says it is licensed, the serial being the server's product authorization. No answer gives no licence.
        private async Task<License> LoginToWebService()
        {
            if (_webService == null)
                return null;
            try
            {
                await _webService.CheckWebServiceIsRunning();
            }
            catch (Exception e)
            {
                Logger.Error(e);
                return null;
            }
            var info = _webService.ServerInformation;
            if (info == null)
                return null;
            return new License
            {
                SerialNumber = info.ProductAuthorization,
                LicenseStatus = _webService.HasValidLicense() ? Norvedor.Licensing.Types.LicenseStatus.Valid : Norvedor.Licensing.Types.LicenseStatus.Invalid,
                LicenseDataSource = new LicenseDataSource { SourceStringName = info.Edition, SourceStringDetails = info.ServerVersion }
            };
        }

        public LicensePropertiesItem LicenseProperties { get; private set; }

        // The rights the thumbnail panes ask: both follow a valid licence.
        private (bool Downloadable, bool ExportCompositionAllowed) UserRights =>
            (_licenseStatus == Norvedor.Licensing.Types.LicenseStatus.Valid, _licenseStatus == Norvedor.Licensing.Types.LicenseStatus.Valid);

        // The kind of licence in use: a concurrent one is logged out when the window closes.
        private enum LicenseType { Local, Concurrent }
        private sealed class LicenseDetails
        {
            public LicenseType LicenseType;
            public bool IsApi;
            public bool IsLight;
        }
        private LicenseDetails LicenseInfo => _qualetoLicense == null ? null
            : new LicenseDetails { LicenseType = _qualetoLicense is ConcurrentLicense ? LicenseType.Concurrent : LicenseType.Local, IsLight = LicenseTypeDto?.ProEnabled == false };

        // Dropped or copied composition pages go in at the given place, numbered on from there.
        private Task AddNewThumbnail(IList<CompositionThumbnailViewModel> thumbnails, int index)
        {
            foreach (var thumbnail in thumbnails)
                CompositionThumbnails.Insert(index++, thumbnail);
            RenumberCompositionThumbnails();
            UpdateMainCompositionToolbox();
            return Task.CompletedTask;
        }

        // .ToolbarAndCamera: the screen capture. The screen is taken when the capture area shows; its drag is in device-independent
        // units, DpiScale turns them into the screen's pixels.
        private Visibility _cropAreaVisibility = Visibility.Hidden;
        public Visibility CropAreaVisibility
        {
            get => _cropAreaVisibility;
            set
            {
                if (value == Visibility.Visible)
                    _screenshot = CaptureScreen();
                Set(ref _cropAreaVisibility, value);
            }
        }

        private Bitmap _screenshot;
        private Bitmap Screenshot => _screenshot ??= CaptureScreen();

        private static Bitmap CaptureScreen()
        {
            var bounds = System.Windows.Forms.Screen.PrimaryScreen.Bounds;
            var bitmap = new Bitmap(bounds.Width, bounds.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (var graphics = Graphics.FromImage(bitmap))
                graphics.CopyFromScreen(bounds.Location, System.Drawing.Point.Empty, bounds.Size);
            return bitmap;
        }

        private double DpiScale => GetView() is Visual view ? 1 / VisualTreeHelper.GetDpi(view).DpiScaleX : 1;

        // Documents the profile opens in the viewer: listed, the first selected and shown.
        private async Task OpenDocumentViewerAsync(IEnumerable<Document> documents)
        {
            foreach (var document in documents.Where(d => !Documents.Contains(d)))
                Documents.Add(document);
            SelectedDocument = documents.FirstOrDefault();
            if (SelectedDocument?.Thumbnails.FirstOrDefault() is { } first)
                await LoadPreviewImage(first);
        }

        // Dropped or captured pages in the compare window: the first page beside it processed with the selected
        // composition page's settings.
        private async Task OpenCompareViewAsync(IEnumerable<ThumbnailViewModelBase> thumbnails)
        {
            var first = thumbnails.FirstOrDefault();
            if (first?.Document == null || IoC.Get<ICompareScreen>() is not CompareViewModel comparePage)
                return;
            var page = await first.Document.GetBitmapImageAsync(first.PageNumber);
            comparePage.SourceBitmap = page;
            comparePage.ResultBitmap = SelectedCompositionThumbnail != null ? DoProcessing(new Bitmap(page), SelectedCompositionThumbnail) : new Bitmap(page);
            _windowManager.ShowWindow(comparePage, null, null);
        }

        // A dropped folder: every file in it (and below) becomes a document, the excluded directories and
        // extensions of the input settings left out.
        private void AddDirectory(string folder)
        {
            foreach (var file in Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories))
            {
                if (_inputSettings.ExcludedExtensions?.Contains(Path.GetExtension(file)) == true
                    || _inputSettings.ExcludedDirectories?.Any(d => file.StartsWith(d, StringComparison.OrdinalIgnoreCase)) == true)
                    continue;
                _documentManager.AddDocument(file, FileSource.Dropped, true, _thumbnailScale);
            }
        }

        // Upload state of the composition the upload screen shows.
        private ProgressState _progress, _uploadProgress;
        private bool _isUploadError, _isProcessing, _uploadingDocument;
        public ProgressState Progress { get => _progress; set => Set(ref _progress, value); }
        public ProgressState UploadProgress { get => _uploadProgress; set => Set(ref _uploadProgress, value); }
        public bool IsUploadError { get => _isUploadError; set => Set(ref _isUploadError, value); }
        public bool IsProcessing { get => _isProcessing; set => Set(ref _isProcessing, value); }
        public bool UploadingDocument { get => _uploadingDocument; set => Set(ref _uploadingDocument, value); }

        // The upload task ended (whatever its outcome): the state is read again and the pages come back to the list.
        private void UploadFinished()
        {
            RefreshUploadState();
            RefreshThumbnails();
            IsProcessing = false;
        }

        // The thumbnail size slider (columns); the tiles' sizes follow it.
        private int _numberColumnsSliderValue = 1;
        public int NumberColumnsSliderValue
        {
            get => _numberColumnsSliderValue;
            set
            {
                Set(ref _numberColumnsSliderValue, value);
                NotifyOfPropertyChange(() => ThumbnailHeight);
                NotifyOfPropertyChange(() => ThumbnailWidth);
            }
        }

        public int PageCount => SelectedDocument?.PageCount ?? 0;

        // .ExportScanPreview: the tool the page selection leaves: none selected extracts (the selection box), one selected moves its controls.
        private void ActivateExtractionTool() => ActiveToolbox = ToolboxType.Select;

        private void ActivateMoveTool()
        {
            ActiveToolbox = ToolboxType.Select;
            SelectionBoxVisibility = Visibility.Hidden;
        }

        private void AddThumbnailViewModel(Document document)
        {
            if (!Documents.Contains(document))
                Documents.Add(document);
        }

        // A scan that can be merged: its pages join the composition after the pages there.
        private Task AppendScanToDocument(List<Document> documents) => DropComposition(documents);

        private Task ExportAsync(SaveFormat saveFormat)
        {
            SaveDocuments(saveFormat);
            return Task.CompletedTask;
        }

        // The scan profile in use and whether the scan was its last page (a single scan always is).
        private string ActiveScanProfile => SelectedProfile?.ProfileName;
        private bool CheckIfLastPage(string profile) => !_isScanning;

        // A finished scan goes to the server when the profile uploads its metadata.
        private async Task AddToUploadManager(string profile, bool isLastPage, int count)
        {
            if (isLastPage && SelectedProfile?.UploadMetadata == true)
                await _eventAggregator.PublishOnUIThreadAsync(new SendToServerEvent(new(), new(), new(), new(), new(), UploadOption.AllDocuments, null));
        }

        // Scanning or processing stopped: the busy state ends and the list shows what is there.
        private void OnImageProcessingCompleted()
        {
            IsBusy = false;
            NotifyOfPropertyChange(() => Documents);
        }

        private void UpdateThumbnailProperties(ThumbnailViewModelBase thumbnail)
        {
            NotifyOfPropertyChange(() => PageCount);
            NotifyOfPropertyChange(() => PageVisible);
            UpdateMainCompositionToolbox();
        }

        private void RefreshStatusBar(int pageNumber) =>
            _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.PageCount, DesktopClientMainPage.StatusBarPages, $"{pageNumber}/{PageCount}"));

        // .SignaturesAndStatusbar: the status bar follows the selected document; the view refreshes its pages; the load bar shows a page's progress.
        private static void UpdateScreenSettings(DesktopClientMainViewModel vm, int pageNumber)
        {
            vm.SetStatusBarPageCount(Path.GetFileName(vm.SelectedDocument?.Path), vm.PageCount);
            if (pageNumber > 0)
                vm.RefreshStatusBar(pageNumber);
        }

        private static void RefreshProvider(DesktopClientMainViewModel vm) => vm.NotifyOfPropertyChange(() => vm.Thumbnails);

        private void UpdateLoadBar(double progress)
        {
            IsInProgress = progress < 100;
            ProgressMessage = $"{progress:0}%";
        }

        // .ImageProcessing: once the preview settles, its bitmap is taken and the selected page's tile shows it.
        private Bitmap PreviewBitmap { get; set; }

        private void CreatePreviewBitmap(Bitmap source)
        {
            PreviewBitmap?.Dispose();
            PreviewBitmap = new Bitmap(source);
        }

        private void CreateThumbnailBitmap(Bitmap preview)
        {
            if (SelectedCompositionThumbnail != null && preview != null)
                SelectedCompositionThumbnail.Thumbnail = preview.ToBitmapImageSource();
        }

        private bool _previewImageIsEnabled, _hasQuestionGroup;
        private Visibility _tempPreview = Visibility.Hidden;
        private int _numberOfPages;
        public bool PreviewImageIsEnabled { get => _previewImageIsEnabled; set => Set(ref _previewImageIsEnabled, value); }
        public Visibility TempPreview { get => _tempPreview; set => Set(ref _tempPreview, value); }
        public int NumberOfPages { get => _numberOfPages; set => Set(ref _numberOfPages, value); }
        public bool HasQuestionGroup { get => _hasQuestionGroup; set => Set(ref _hasQuestionGroup, value); }

        private void UpdateSelectedAllThumbnails() => NotifyOfPropertyChange(() => SelectedThumbnails);

        // A processing toggle changed: the composition toolbar shows the new state.
        private void UpdateForAl() => UpdateMainCompositionToolbox();

        // The composition changed from the given page on: numbered anew and shown.
        private void UpdateCompositionDocument(int fromPage)
        {
            RenumberCompositionThumbnails();
            NotifyCompositionThumbnailsChanged();
        }

        // .CompositionUpload: a screen the upload or questions open, shown in its own window.
        private void NavigateToSource(object screen) => _windowManager.ShowWindow(screen, null, null);

        // The documents being saved are the queue the save paths fill.
        private List<Document> DocumentToSave => DocumentQueue;

        // A profile's folder that is not set or not there is not used: the last folder chosen is offered instead.
        private static bool PathUnlocked(string folder) => string.IsNullOrEmpty(folder) || !Directory.Exists(folder);

        private static string FS_SaveFailed => Properties.Resources.NoAccess;
        private static string FS_FileExists => Properties.Resources.FileExistsSaveWithIndex;

        private QualetoProfileBase SelectedQualetoIndexProfile { get => SelectedQualetoProfile; set => SelectedQualetoProfile = value; }

        // .Compose: the save texts, the busy text of the composition, the temp folder the files are written into.
        private string BusyContent { get => IsCompositionBusyContent; set => IsCompositionBusyContent = value; }
        private static string SavingTiffText => Properties.Resources.SavingComposition;
        private static string SavingDocumentText => Properties.Resources.SavingComposition;
        private static string SavingPageText => Properties.Resources.SavingPage;
        private static string ApplicationTitle => Properties.Resources.ApplicationTitle;
        private static string DocumentsUploadingText => Properties.Resources.DocUploadingAlert;
        private static string TempFolderPath => ZallaLorPaths.Instance.TempClientFolder;

        private bool _isComposing;
        public bool IsComposing { get => _isComposing; set => Set(ref _isComposing, value); }

        // A page read again from its document (original: at the 300 dpi a saved composition takes, else at 144), and the
        // page's processing and annotations applied to it.
        private Task<Bitmap> LoadPageBitmapAsync(string fileName, int pageNumber, bool original) =>
            Documents.First(d => d.FileName == fileName).ImageStoreProvider.GetBitmapImageAsync(pageNumber, original);

        private static Bitmap ApplyThumbnailChanges(Bitmap original, CompositionThumbnailViewModel thumbnail) => DoProcessing(new Bitmap(original), thumbnail);

        private static Bitmap DrawToolboxItems(Bitmap page, IEnumerable<IToolboxItem> items, bool isEdited, bool isSameExtension) =>
            isEdited ? ApplyImageAnnotations(page, items, false, false) : page;

        // Saving waits for the camera to close and for a save in progress.
        private async Task<bool> CanSaveAsync() => await CheckCameraAsync() && !IsSaving;

        // Templates that upload in the background send what is saved instead of only keeping it.
        private static bool TemplatesUploadRequired(IQualetoTemplatesSettings settings) => settings.UploadInBackground;

        private async Task ComposeFilesAsync(IList<string> fileNames, SaveFormat saveFormat, bool imgProcessing)
        {
            _currentlyComposedSaveFormat = saveFormat;
            try
            {
                await SaveFilesAsync(fileNames, saveFormat, imgProcessing);
            }
            finally
            {
                IsComposing = false;
            }
        }

        // Composed (or saved) in the background, then sent; the save lock taken by the caller is let go here.
        private async Task UploadCompositionAsync(IList<string> fileNames, SaveFormat saveFormat, bool imgProcessing)
        {
            _currentlyComposedSaveFormat = saveFormat;
            try
            {
                await SaveFilesAsync(fileNames, saveFormat, imgProcessing);
                await _eventAggregator.PublishOnUIThreadAsync(new SendToServerEvent(new(), new(), new(), new(), new(), UploadOption.ComposedDocument, null));
            }
            finally
            {
                Semaphore.Release();
            }
        }

        private async Task StartSaveAsync(List<Document> documents, string outPutFile, SaveFormat saveFormat)
        {
            try
            {
                await ProcessSaveFile(documents, outPutFile, saveFormat);
                await _eventAggregator.PublishOnUIThreadAsync(new SendToServerEvent(new(), new(), new(), new(), new(), UploadOption.AllDocuments, null));
            }
            finally
            {
                Semaphore.Release();
            }
        }

        // .EditingAndUpload: the composition's busy state and texts, set on the UI thread.
        private static void CallOnDispatcherThread(Action action) => action.OnUIThread();
        private void UiThreadSetCompositeStatus(CompositeStatus status) => CallOnDispatcherThread(() => IsCompositionBusy = status == CompositeStatus.Busy);
        private void UiThreadClearComposeStatus() => CallOnDispatcherThread(() =>
        {
            IsCompositionBusy = false;
            IsCompositionBusyContent = null;
        });
        private void UiThreadDisableComposeScreen(bool enabled) => CallOnDispatcherThread(() => IsCompositionBusy = !enabled);
        private void UiThreadEnableComposeScreen(bool enabled) => CallOnDispatcherThread(() => IsCompositionBusy = !enabled);
        private void UiThreadSetThumbnailButtonText(string text) => CallOnDispatcherThread(() => IsCompositionBusyContent = text);
        private void UiThreadSetDocumentView(Document document) => CallOnDispatcherThread(() => SelectedDocument = document);
        private void UiThreadClearTwainDocumentToolbox() => CallOnDispatcherThread(() => ResetToolbox(null));

        // A page counts as changed once controls stand on it.
        private Task<bool> UiThreadIsThumbnailDirty() => Task.FromResult(CompositionThumbnails?.Any(CompositionThumbnailEditState.IsEdited) == true);
        private Task UiThreadClearThumbnails() => ((Action)(() => CompositionThumbnails?.Clear())).OnUIThreadAsync();

        // Deleted pages come back, numbered in order.
        private void UiThreadRevertThumbnails() => CallOnDispatcherThread(() =>
        {
            foreach (var thumbnail in CompositionThumbnails)
                thumbnail.UndoDelete();
            RenumberCompositionThumbnails();
        });

        // The composition is built again from the documents' pages, or written again in the format last composed.
        private Task ComposeImages() => DropComposition(Documents);
        private SaveFormat _currentlyComposedSaveFormat = SaveFormat.Pdf;
        private Task ApplyComposition(object timeStamp, bool reload, SaveFormat saveFormat) => SaveComposition(saveFormat);

        // Pages last saved as a composition, and the places deleted pages had (dropped with them).
        private BindableCollection<CompositionThumbnailViewModel> OpenedThumbnails { get; set; }
        private List<int> UndoPositions { get; set; }

        // Streams written to files: the file itself, or a file of the given name in a folder.
        private static void SaveFileStreamToFile(Stream stream, string path)
        {
            using (stream)
            using (var file = File.Create(path))
                stream.CopyTo(file);
        }

        private static void SaveDocumentStreamToFile(Stream stream, string folder, string fileName)
        {
            Directory.CreateDirectory(folder);
            SaveFileStreamToFile(stream, Path.Combine(folder, fileName));
        }

        private List<Stream> GetComposedFileStream(string fileName) => new ComposeImageSaveToFolderModel(fileName, CompositionThumbnails.ToList()).ComposeStream();

        // A composed stream ready to go out: kept as a file in the client's temp folder, its state on the status bar.
        private void PublishReadyToQmlEvent(Stream stream, UploadMessageState state)
        {
            var folder = Path.Combine(TempFolderPath, _documentManager.Id.ToString());
            Directory.CreateDirectory(folder);
            using (var file = File.Create(Path.Combine(folder, Guid.NewGuid().ToString())))
                stream.CopyTo(file);
            _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.Uploading, Properties.Resources.UploadStatusTitle, state.ToString()));
        }

        private void PublishOutputFormatMessage(string format) =>
            _eventAggregator.PublishOnUIThread(new StatusBarUpdateEvent((int)StatusbarSection.Uploaded, Properties.Resources.UploadStatusTitle, format));

        // The number of annotation controls of each composition page goes with the metadata ("<page>_Annotations").
        private void AddAnnotationsToMetadata(IDictionary<string, string> questions)
        {
            var page = 1;
            foreach (var thumbnail in CompositionThumbnails)
            {
                if (thumbnail.Children.Count > 0)
                    questions[$"{page}_Annotations"] = thumbnail.Children.Count.ToString();
                page++;
            }
        }

        private void RefreshSelectedDocument() => NotifyOfPropertyChange(() => SelectedDocument);
        private void RefreshUploadQueue() => NotifyOfPropertyChange(() => Documents);
        private BindableCollection<Document> DocumentsCollection => Documents;

        // Imported documents of a profile that uploads its metadata are sent with it.
        private async Task UpdateDocumentsConfigurationAsync(IEnumerable<Document> documents)
        {
            foreach (var document in documents.Where(d => !SelectedDocuments.Contains(d)))
                SelectedDocuments.Add(document);
            await _eventAggregator.PublishOnUIThreadAsync(new SendToServerEvent(new(), new(), new(), new(), new(), UploadOption.SelectedDocuments, null));
        }

        // .SendToServer: the upload paths of Handle(SendToServerEvent) on the upload methods of .EditingAndUpload.
        private Visibility _scanProgressVisibility = Visibility.Hidden;
        public Visibility ScanProgressVisibility { get => _scanProgressVisibility; set => Set(ref _scanProgressVisibility, value); }

        private const int ThumbnailSize = ThumbnailViewModelBase.ThumbnailHeight;
        private static string SaveCompositionQuestion => Properties.Resources.SaveComposition;

        // A composition page whose document goes with this upload.
        private bool IsPartOfUpload(CompositionThumbnailViewModel thumbnail, SendToServerEvent message) =>
            (message.UploadOption == UploadOption.SelectedDocuments ? SelectedDocuments : Documents).Contains(thumbnail.Document);

        private Task SendDocuments(SendToServerEvent message, IEnumerable<Document> documents, bool imgProcessing) =>
            UploadAllDocuments(message, documents.ToList(), imgProcessing, SelectedQualetoTemplate, GetMetadata(message), _documentManager, OutputSettingsCache[0]);

        private Task UploadDocumentsInBackground(SendToServerEvent message, IEnumerable<Document> documents, JsonMetadataUploadRequest metadata, bool imgProcessing) =>
            SendToCaptureWithClassification(message, documents.ToList(), imgProcessing, SelectedQualetoTemplate, metadata, OutputSettingsCache[0], _documentManager);

        private async Task UploadDocumentsAndCompositionInBackground(SendToServerEvent message, IList<string> fileNames, JsonMetadataUploadRequest metadata,
            CancellationTokenSource token, List<CompositionThumbnailViewModel> thumbnails)
        {
            await SaveComposedInBackground(ClientSettings.SaveFormat, SelectedQualetoTemplate?.ImageProcessingEnabled == true, thumbnails, fileNames);
            await UploadAllAndComposedDocuments(message, Documents.ToList(), SelectedQualetoTemplate?.ImageProcessingEnabled == true, SelectedQualetoTemplate, metadata,
                _documentManager, OutputSettingsCache[0], thumbnails, fileNames, Guid.NewGuid());
        }

        // The composition files an upload sends, named for the profile; the background upload writes them before sending
        // (the renderer awaits the pages, which this call on the UI thread can't wait for).
        private IList<string> SaveCompositionFiles(bool saveDocument, SaveFormat saveFormat, List<CompositionThumbnailViewModel> thumbnails,
            ClientSettingsValues settings, QualetoProfileBase profile) =>
            GetCompositionFileNamesUploadInBackground(saveDocument, saveFormat, thumbnails, SelectedQualetoTemplate, profile);

        // The list and the toolbar show what is left after an upload.
        private void RefreshAfterUpload()
        {
            NotifyOfPropertyChange(() => Documents);
            UpdateMainCompositionToolbox();
        }

        // Composition uploads waiting or running, each with its token; a new one replaces them unless the mode queues it.
        private QueueMode CompositionQueueMode { get; set; } = QueueMode.AddToQueue;
        private readonly List<(IList<string> FileNames, CancellationTokenSource Token)> CompositionUploads = new();

        private void PrepareCompositionUpload(IList<string> fileNames, CancellationTokenSource token)
        {
            if (CompositionQueueMode != QueueMode.AddToQueue)
            {
                CompositionUploads.ForEach(upload => upload.Token.Cancel());
                CompositionUploads.Clear();
            }
            CompositionUploads.Add((fileNames, token));
        }

        // .DropAndSaveAs: the selected pages; the image filters (the engine's operations by number and name) of a group.
        private BindableCollection<ThumbnailViewModel> SelectedImages => SelectedThumbnails;

        private static List<(int TypeInt, string TypeName)> ImageProcessingFilter(string group = null) =>
            Enum.GetValues(typeof(ImageOperation)).Cast<ImageOperation>().Select(o => ((int)o, o.ToString())).ToList();

        // The cleared documents leave the queue of documents waiting to be saved.
        private void ClearSearchIndex()
        {
            DocumentQueue.Clear();
            NotifyOfPropertyChange(() => InfoMessage);
        }

        // .EditingAndUpload: the composition's pages are written with the manager's composition list.
        private void SaveCompositionThumbnails() => DocumentManager.SaveCompositionThumbnailsXml(CompositionThumbnails, _documentManager.TimeStamp);

        // .CompositionUpload: the composition files an upload of existing documents sends, in the template's output format.
        private IList<string> GetExistingCompositionFileNames(SendToServerEvent message) =>
            GetCompositionFileNamesUpload(false, ConvertOutputType(SelectedQualetoTemplate));

        private IList<string> GetExistingCompositionFileNamesInBackground(SendToServerEvent message, QualetoTemplateBase template, QualetoProfileBase profile) =>
            GetCompositionFileNamesUploadInBackground(false, ConvertOutputType(template), CompositionThumbnails.ToList(), template, profile);

        // Templates of a healthcare upload write into a database table (its name and index field).
        private static bool IsHealthcareMode(QualetoTemplateBase template) => !string.IsNullOrEmpty(template?.UploadDbName);

        private static SaveFormat ConvertOutputType(QualetoTemplateBase template) => template?.OutputSaveFormat ?? SaveFormat.Pdf;

        // Answers waiting to be sent together, the answer document shown and the answers tab.
        private readonly List<string> SendBatchAnswers = new();
        private void SelectAnswerDocument(bool first) => SelectedDocument = first ? Documents.FirstOrDefault() : Documents.LastOrDefault();
        private AidocumentTabs SelectedAidocumentTab { get; set; } = AidocumentTabs.AITAB_SINGLE;

        // .ImageProcessing: the connector mode the client works in; none is set here, so templates are never refused as offline.
        private QualetoWorkingModeEnum? WorkingMode { get; set; }

        // .Startup: the templates the user's files hold; the questions screen shows once its questions are loaded.
        private IEnumerable<QualetoTemplateBase> _userFilesForDefaultTemplate => _qualetoTemplatesSettings.QualetoTemplates;

        private void FinishQuestions()
        {
            NotifyOfPropertyChange(() => Questions);
            NotifyOfPropertyChange(() => QuestionsCaption);
        }

        // .ExportScanPreview: after the composition is cleared, nothing is selected and the tiles take their size again.
        private void ResetCompositionLayout()
        {
            SelectedCompositionThumbnails.Clear();
            SelectedCompositionThumbnail = null;
            NotifyOfPropertyChange(() => ThumbnailWidth);
            NotifyOfPropertyChange(() => ThumbnailHeight);
        }

        // D.cs: the input settings as last stored, whose scan profiles the scan shortcuts offer.
        public IInputSettings TwainShortcuts { get; private set; }

        // The view's preview button and key: the selected page beside its processed image (the compare window).
        public void ImageProcessingPreview() => UpdateComparePage();
        public void ImageProcessingPreview_KeyDown(object sender) => UpdateComparePage();

        // SendToService*: the upload screen's queue ends; sent documents leave the workspace when the template deletes
        // uploaded documents; converted documents are queued in place of their originals.
        private static void FinishUploadViewModel(IUploadDocumentsScreen screen) => screen.UploadFinished();

        private static DocumentManager CreateDocumentDiagnosticsFor(DocumentManager documentManager) => documentManager;

        private Task RemoveDocuments(IUploadDocumentsScreen screen, QualetoTemplateBase template, IOutputSettings outputSettings,
            DocumentManager documentManager, List<Document> documents, bool onlyDocuments)
        {
            if (template?.AutomaticallyDeleteUploadedDocuments != true)
                return Task.CompletedTask;
            foreach (var document in documents.ToList())
            {
                documentManager.RemoveDocument(document);
                Documents.Remove(document);
            }
            if (!onlyDocuments)
                CompositionThumbnails?.Clear();
            return Task.CompletedTask;
        }

        // The upload's own screen sends them one after another to the template's destination and then publishes its finish.
        private async Task RemoveUploadItem(List<Document> documents, SendToServerEvent message, QualetoTemplateBase template,
            JsonMetadataUploadRequest metadata, UploadDocumentsViewModel uploadScreen)
        {
            foreach (var document in documents)
                uploadScreen.AddDocument(document, metadata);
            await uploadScreen.StartUploadAsync(template, OutputSettingsCache[0], _documentManager, documents);
        }

        private async Task RemoveCompositionUploadItem(List<Document> documents, SendToServerEvent message)
        {
            _uploadScreen ??= IoC.Get<IUploadDocumentsScreen>();
            var metadata = GetMetadata(message);
            foreach (var document in documents)
                _uploadScreen.AddDocument(document, metadata);
            await _uploadScreen.StartUploadAsync();
        }
        // D.cs: the captured signature, initials and stamp are looked for at start and then every second, so one captured
        // elsewhere shows once its file is there (LoadSignatures reads only what it does not hold yet).
        private sealed class SignatureWatch
        {
            private readonly DesktopClientMainViewModel _owner;
            private System.Windows.Threading.DispatcherTimer _timer;

            public SignatureWatch(DesktopClientMainViewModel owner) => _owner = owner;

            public void Init()
            {
                _owner.LoadSignatures();
                _timer ??= new System.Windows.Threading.DispatcherTimer(TimeSpan.FromSeconds(1), System.Windows.Threading.DispatcherPriority.Background,
                    (sender, e) => _owner.LoadSignatures(), System.Windows.Threading.Dispatcher.CurrentDispatcher);
            }
        }

        private SignatureWatch _signatureTimer;
        private SignatureWatch SignatureTimer => _signatureTimer ??= new SignatureWatch(this);
        // D.cs: a thumbnail's recorded edits are applied to its image, which becomes its data; its history is then done.
        private static Task MergeHistoryImagesWithCurrentImageAsync(ThumbnailViewModel thumbnail) => Task.Run(() =>
        {
            using var stream = new MemoryStream(thumbnail.RawData);
            using var image = new Bitmap(stream);
            using var merged = thumbnail.ActionHistory.Apply(image);
            thumbnail.RawData = merged.GetBytes();
            thumbnail.ActionHistory.Clear();
        });
    }
}
