/*
 * Drives the desktop client's main screen: loaded documents and their thumbnails, an editable
 * composition of pages, a preview image, and the image-processing and signing toolbox state. The
 * constructor stores the injected services and builds every relay command, most gated by
 * predicates on the current selection. It also subscribes to the event aggregator and sets up
 * docking and the starting template. When the view attaches, the licence is resolved (local file,
 * optional concurrent-server login, then a web-server check), and only a licensed result triggers
 * temp-folder cleanup and the default template, profile, OCR language and scanner shortcuts. Page
 * commands act on the selected composition pages when any are selected and the composition mask
 * editor is hidden; otherwise they act on the mask editor or on every document. Selection changes
 * end in LoadPreviewImage, which turns a thumbnail's bytes (or a blank page) into the bitmap sent
 * to the viewer and syncs the processing flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Qualeto.Connectors;
using Qualeto.CSCommon;
using Qualeto.CSCommon.Interfaces;
using Qualeto.CSCommon.Licensing;
using Caliburn.Micro;
using Braravik;
using NLog;
using ZallaLor.Client.Common;
using ZallaLor.Client.Networking;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Views;
using ZallaLor.Client.Ui.Common.ViewModels;
using ZallaLor.LicensePortal;
using ZallaLor.SystemTypes.Interfaces;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Norvedor.Licensing.Types;
using License = Norvedor.Licensing.Types.License;
using LicenseStatus = Norvedor.Licensing.Types.LicenseStatus;
using Color = System.Windows.Media.Color;
using Constants = ZallaLor.Client.UserControls.Constants;
using Rectangle = System.Windows.Shapes.Rectangle;
using UIElement = System.Windows.UIElement;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel : Screen, IDesktopClientMainScreen, IHandle<ToolbarButtonEvent>, IHandle<WindowClosedEvent>, IHandle<ResetScreenLayoutEvent>, IHandle<FileRepositoryFileEvent>, IHandle<ScanStateChangedEvent>, IHandle<SendToServerEvent>, IHandle<DeletePageEvent>, IHandle<RemoveUploadEvent>, IHandle<UndoDeletePageEvent>, IHandle<UploadFinishedEvent>, IHandle<UploadInBackgroundFinishedEvent>, IHandle<SettingsUpdatedEvent>, IHandle<ImageSelected>, IHandle<Events.ImageProcessingEvent>, IHandle<NavigateToSettingsEvent>, IHandle<SignatureAddedEvent>, IHandle<Events.ImageProcessingEventSelect>, IHandle<EditCompositionEvent>
    {
        private readonly List<IFolderWatcher> _folderWatchers = new();
        /// <summary>
        /// Docking control used for layout work. OnViewAttached copies the constructor's
        /// placeholder Dock into it, and OnViewLoaded replaces it with the view's MainDock.
        /// </summary>
        private RadDocking _dock;
        private readonly IEventAggregator _eventAggregator;
        private readonly IWindowManager _windowManager;
        private readonly IWebService _webService;
        private readonly IFileRepository _fileRepository;
        private readonly DocumentManager _documentManager;
        private readonly IInputSettings _inputSettings;
        private readonly IQualetoTemplatesSettings _qualetoTemplatesSettings;
        private readonly IProfilesSettings _profilesSettings;
        private IQualetoLicense _qualetoLicense;
        private readonly IInfoSettings _infoSettings;
        private Twain _twain;
        private CompositionThumbnailsUploading _compositionThumbnailsUploading = new();
        private IUploadDocumentsScreen _uploadScreen;
        private readonly IAuthenticationScreen _authenticationScreen;
        private readonly IConcurrentSessionSettings _concurrentSessionSettings;
        private ThumbnailViewModelBase _lastPreviewImageVm;
        private CameraViewModel _cameraViewModel;
        /// <summary>
        /// These four coordinates are static, so every instance shares the one selection box last
        /// written by SetSelectionBox.
        /// </summary>
        private static int _startX;
        private static int _startY;
        private static int _endX;
        private static int _endY;
        private static string _selectedTemplateName;
        private readonly BindableCollection<Document> _allDocuments = new();
        private readonly BindableCollection<ThumbnailViewModel> _allThumbnails = new();
        private readonly BindableCollection<CompositionThumbnailViewModel> _allCompositionThumbnails = new();
        private int _compositionUploadingCount;
        private int _documentsUploadingCount;
        private int _compositionUploadedCount;
        private int _documentsUploadedCount;
        /// <summary>
        /// When true, LayoutSavingCommandExecute marks a user-specific layout as the default no
        /// matter whether the user is an administrator.
        /// </summary>
        private bool _savingDefaultLayout;
        private License _license;
        /// <summary>
        /// Null means no status is known; LoadLicenseFile resets it to null when no local licence
        /// file exists. Only a Valid value lets OnViewAttached skip the web-server licence check.
        /// </summary>
        private LicenseStatus? _licenseStatus;
        /// <summary>
        /// Backing field for SelectedCompositionThumbnail; its setter keeps CanChangeZoom true only
        /// on the page held here.
        /// </summary>
        private CompositionThumbnailViewModel _selectedThumbnail;
        private bool _bulkOperation;
        private Cursor _designerCursor;
        private bool _abortComposition;
        private string _lastPath;
        private IQuestionsScreen _questions;
        private bool _showComposition;
        private string _previewCaption;
        private BindableCollection<ThumbnailViewModel> _thumbnails;
        private BindableCollection<CompositionThumbnailViewModel> _compositionThumbnails = new();
        private BindableCollection<Document> _documents = new();
        private Document _selectedDocument;
        /// <summary>
        /// Starts at 1 and multiplies the base size of new splitter pages (47 × scale, so 94 at
        /// scale 2). OnViewAttached publishes it in ThumbnailSizeModified.
        /// </summary>
        private int _thumbnailScale = 1;
        private int _thumbnailSizeIndex;
        private double _scaleFactor;
        private int _pageCounter;
        private int _pageNumber;
        private bool _isBusy;
        private bool _isCompositionBusy;
        private bool _isScanning;
        private string _isCompositionBusyContent;
        /// <summary>
        /// Built in the constructor on the dispatcher of the constructing thread, with
        /// PreviewImageChangeMessageInterval as its interval and PreviewImageChangeTimeoutElapsed
        /// as its callback.
        /// </summary>
        private readonly DispatcherTimer _previewImageChangeTimer;
        /// <summary>
        /// Bitmap currently shown in the viewer. LoadPreviewImage disposes the previous one before
        /// storing a new clone here, so this field owns exactly one preview bitmap at a time.
        /// </summary>
        private Bitmap _tempPreviewImage;
        public static float previewHeight;
        public static float previewWidth;
        private Bitmap _previewImage;
        private ThumbnailViewModelBase _previewThumbnail;
        private int _rotationAngle;
        private readonly ObservableCollection<string> _ocrLanguageOptions = new();
        public bool LoadAnnotations = false;
        private QualetoTemplateBase _selectedQualetoTemplate;
        private QualetoProfileBase _selectedQualetoProfile;
        private Visibility _hideDocumentPane;
        private ObservableCollection<QualetoTemplateBase> _qualetoTemplates;
        private string _selectedOcrLanguage;
        private Visibility _selectionBoxVisibility = System.Windows.Visibility.Hidden;
        private static EventHandler<PropertyChangedEventArgs> _propertyChangedHandler;
        private static bool _isReloadLoading;
        /// <summary>
        /// The twelve processing flags below mirror the selected composition page's
        /// ImageProcessingChain. SetImageProcessingFlags fills them, and ClearImageProcessingFlags
        /// resets all of them to false.
        /// </summary>
        private bool _isBinarization;
        private bool _isDeleteBorder;
        private bool _isDeleteEmptyPages;
        private bool _isDeleteWhiteSpace;
        private bool _isOrientation;
        private bool _isDeskew;
        private bool _isDenoise;
        private bool _isSmoothing;
        private bool _isPunchHoleRemoval;
        private bool _isInvertText;
        private bool _isDotRemoval;
        private bool _isLineRemoval;
        /// <summary>
        /// Set false at the start of LoadPreviewImage and true only once a preview bitmap is in
        /// place, so cropping stays off while a preview is loading.
        /// </summary>
        private bool _cropEnabled;
        private ToolboxType _activeToolbox;
        private bool _signatureTextVisibility;
        private BitmapImage _signatureImage;
        private bool _initialsTextVisibility;
        private bool _stampTextVisibility;
        private string _signatureAddRemoveImage;
        private BitmapImage _initialsImage;
        private string _initialsAddRemoveImage;
        private BitmapImage _stampImage;
        private string _stampAddRemoveImage;
        private bool _isShowCompositionToolbox;
        private bool _isShowCompositionImgProcessing;
        /// <summary>
        /// Every command field is assigned once in the main constructor. Those with a predicate are
        /// enabled only while the matching selection or availability property is true.
        /// </summary>
        private readonly ICommand _cropCommand;
        private readonly ICommand _keyUpCommand;
        private readonly ICommand _removeDocumentsCommand;
        private readonly ICommand _clearDocumentsCommand;
        private readonly ICommand _droppedCommand;
        private readonly ICommand _compositionDroppedCommand;
        private readonly ICommand _undoDeletePagesCommand;
        private readonly ICommand _deletePagesCommand;
        private readonly ICommand _clearCompositionCommand;
        private readonly ICommand _insertSplitterPageCommand;
        private readonly ICommand _insertBlankPageCommand;
        private readonly ICommand _layoutSavingCommand;
        private readonly ICommand _rotateCwCommand;
        private readonly ICommand _rotateCcwCommand;
        private readonly ICommand _flipCommand;
        private readonly ICommand SaveSearchablePdfCommand;
        private readonly ICommand _saveAsPdfCommand;
        private readonly ICommand _saveAsDocxCommand;
        private readonly ICommand _saveAsXlsxCommand;
        private readonly ICommand SaveSearchablePdfCompositionCommand;
        private readonly ICommand SavePdfCompositionCommand;
        private readonly ICommand SaveDocxCompositionCommand;
        private readonly ICommand SaveXlsxCompositionCommand;
        private readonly ICommand _selectionToolboxCommand;
        private readonly ICommand _maskToolboxCommand;
        private readonly ICommand _highlightToolboxCommand;
        private readonly ICommand _annotationToolboxCommand;
        private readonly ICommand _stampToolboxCommand;
        private readonly ICommand _signatureToolboxCommand;
        private readonly ICommand _initialsToolboxCommand;
        private readonly ICommand CaptureSignatureCommand;
        private readonly ICommand CaptureInitialsCommand;
        private readonly ICommand CaptureStampCommand;
        private readonly ICommand _resetToolboxCommand;
        private readonly ICommand _openCompareViewCommand;
        /// <summary>
        /// Each read converts the current theme string into a new brush. The `as` cast yields null
        /// if the conversion produces anything other than a SolidColorBrush.
        /// </summary>
        public static SolidColorBrush ThemeColor => new BrushConverter().ConvertFromString(ColorLibrary.GetCurrentTheme()) as SolidColorBrush;
        /// <summary>
        /// Every read allocates a new white 24-bit page of Constants.PageWidth ×
        /// Constants.PageHeight pixels. The caller receives a fresh bitmap each time, and
        /// LoadPreviewImage disposes its copies.
        /// </summary>
        public Bitmap BlankPage
        {
            get
            {
                var bitmap = new Bitmap(Constants.PageWidth, Constants.PageHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    // Paints the whole page white so the blank page does not keep the fresh
                    // bitmap's initial pixels.
                    graphics.FillRectangle(System.Drawing.Brushes.White, 0, 0, bitmap.Width, bitmap.Height);
                }

                return bitmap;
            }
        }
        /// <summary>
        /// Sets none of the injected fields and runs none of the wiring, so members that touch the
        /// event aggregator, settings or commands cannot be used on an instance built this way.
        /// </summary>
        public DesktopClientMainViewModel()
        {
        }
        /// <summary>
        /// Chains to the full constructor with a null questions screen and a null web service. The
        /// web-service login hook and the ClientConnected and WebServiceError handlers are then
        /// never attached, and DocumentManager receives no web service.
        /// </summary>
        public DesktopClientMainViewModel(IEventAggregator eventAggregator, IWindowManager windowManager,
            IFileRepository fileRepository, IInputSettings inputSettings, IQualetoTemplatesSettings qualetoTemplatesSettings,
            IProfilesSettings profilesSettings, IQualetoLicense qualetoLicense, IInfoSettings infoSettings, IAuthenticationScreen authenticationScreen,
            IConcurrentSessionSettings concurrentSessionSettings) : this(eventAggregator, windowManager, fileRepository, null, null, inputSettings, qualetoTemplatesSettings, profilesSettings, qualetoLicense, infoSettings, authenticationScreen, concurrentSessionSettings)
        {
        }
        public DesktopClientMainViewModel(IEventAggregator eventAggregator, IWindowManager windowManager,
            IFileRepository fileRepository, IQuestionsScreen questionsScreen, IWebService webService, IInputSettings inputSettings, IQualetoTemplatesSettings qualetoTemplatesSettings,
            IProfilesSettings profilesSettings, IQualetoLicense qualetoLicense, IInfoSettings infoSettings, IAuthenticationScreen authenticationScreen,
            IConcurrentSessionSettings concurrentSessionSettings)
        {
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;
            _webService = webService;
            _inputSettings = inputSettings;
            _qualetoTemplatesSettings = qualetoTemplatesSettings;
            // Takes a snapshot of the configured templates into an observable collection for
            // binding.
            QualetoTemplates = new ObservableCollection<QualetoTemplateBase>(_qualetoTemplatesSettings.QualetoTemplates);
            _profilesSettings = profilesSettings;

            _qualetoLicense = qualetoLicense;
            _infoSettings = infoSettings;
            _fileRepository = fileRepository;
            // From here on, the aggregator delivers every message type listed in the class's
            // IHandle interfaces to this instance.
            _eventAggregator.Subscribe(this);
            _authenticationScreen = authenticationScreen;
            _concurrentSessionSettings = concurrentSessionSettings;
            _concurrentSessionSettings = concurrentSessionSettings;
            _authenticationScreen = authenticationScreen;
            // The web service asks the login screen for a user and password when the server wants them.
            _webService?.GetLoginDetails += ((LoginViewModel)_authenticationScreen).GetLoginDetails;
            _cropCommand = new RelayCommand(Crop);
            _keyUpCommand = new RelayCommand(DoKeyUp);
            // The second RelayCommand argument is the can-execute predicate. For example, Remove
            // Documents stays disabled until DocumentsSelected is true, and the page commands
            // until composition pages are selected.
            _removeDocumentsCommand = new RelayCommand(RemoveDocumentsCommandExecute, o => DocumentsSelected);

            _clearDocumentsCommand = new RelayCommand(ClearDocumentsCommandExecute, o => DocumentsAvailable);

            _droppedCommand = new RelayCommand(DroppedCommandExecute);

            _compositionDroppedCommand = new RelayCommand(CompositionDroppedCommandExecute);

            _undoDeletePagesCommand = new RelayCommand(UndoDeletePagesCommandExecute, o => TrashAvailable);

            _deletePagesCommand = new RelayCommand(DeletePagesCommandExecute, o => CompositionThumbnailsSelected);

            _clearCompositionCommand = new RelayCommand(ClearCompositionExecute, o => CompositionAvailable);

            _insertSplitterPageCommand = new RelayCommand(InsertSplitterPageCommandExecute, o => CompositionThumbnailsSelected);

            _insertBlankPageCommand = new RelayCommand(InsertBlankPageCommandExecute, o => CompositionThumbnailsSelected);

            // Rotate and flip stay available without a page selection because they then fall back
            // to the mask editor or to every document.
            _rotateCwCommand = new RelayCommand(RotateCwCommandExecute, o => CompositionThumbnailsSelectedOrAllInComposition);

            _rotateCcwCommand = new RelayCommand(RotateCcwCommandExecute, o => CompositionThumbnailsSelectedOrAllInComposition);

            _flipCommand = new RelayCommand(FlipCommandExecute, o => CompositionThumbnailsSelectedOrAllInComposition);

            _layoutSavingCommand = new RelayCommand(LayoutSavingCommandExecute);

            SaveSearchablePdfCompositionCommand = new RelayCommand(SaveSearchablePdfComposition);

            SavePdfCompositionCommand = new RelayCommand(SavePdfComposition);
            SaveXlsxCompositionCommand = new RelayCommand(SaveXlsxComposition);
            SaveDocxCompositionCommand = new RelayCommand(SaveDocxComposition);

            SaveSearchablePdfCommand = new RelayCommand(SaveSearchablePdfCommandExecute);

            _saveAsPdfCommand = new RelayCommand(SaveAsPdfCommandExecute);

            _saveAsDocxCommand = new RelayCommand(SaveAsDocxCommandExecute);
            _saveAsXlsxCommand = new RelayCommand(SaveAsXlsxCommandExecute);

            _selectionToolboxCommand = new RelayCommand(SelectionToolbox);

            _maskToolboxCommand = new RelayCommand(MaskToolbox);

            _highlightToolboxCommand = new RelayCommand(HighlightToolbox);
            _annotationToolboxCommand = new RelayCommand(AnnotationToolbox);
            _stampToolboxCommand = new RelayCommand(StampToolbox);
            _signatureToolboxCommand = new RelayCommand(SignatureToolbox);
            _initialsToolboxCommand = new RelayCommand(InitialsToolbox);

            SignatureTimer.Init();
            CaptureSignatureCommand = new RelayCommand(CaptureSignature);
            CaptureInitialsCommand = new RelayCommand(CaptureInitials);
            CaptureStampCommand = new RelayCommand(CaptureStamp);

            _resetToolboxCommand = new RelayCommand(ResetToolbox);

            _openCompareViewCommand = new RelayCommand(OpenCompareView);
            // Each selection collection gets its own handler, so document, thumbnail and
            // composition-page selections are processed separately.
            SelectedDocuments.CollectionChanged += SelectedDocumentsCollectionChanged;
            SelectedThumbnails.CollectionChanged += OnDocumentsChanged;
            SelectedCompositionThumbnails.CollectionChanged += OnCompositionThumbnailsChanged;
            _documentManager = new DocumentManager(_webService, _fileRepository, _eventAggregator);
            // Placeholder docking control until OnViewLoaded swaps in the view's MainDock and runs
            // SetupDockingInfo again.
            Dock = new RadDocking();
            SetDocumentInfo(Documents);
            SetOutputInfo(Documents);
            SetupDockingInfo();
            SetSelectedQualetoTemplate();
            HideDocumentPane = Visibility.Visible;
            Questions = questionsScreen;
            // The template named by the default constant is preferred. Otherwise the first
            // template is used, and if QualetoTemplates is null or empty the result stays null.
            SelectedQualetoTemplate = QualetoTemplates?.Where(x => x.TemplateName.Equals(Common.Constants.DefaultTemplateName)).FirstOrDefault() ?? QualetoTemplates?.FirstOrDefault();

            _previewImageChangeTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(PreviewImageChangeMessageInterval),
                                                           DispatcherPriority.Normal,
                                                           PreviewImageChangeTimeoutElapsed,
                                                           Dispatcher.CurrentDispatcher);

            QualetoOcrProfiles = new ObservableCollection<string>(_infoSettings.GetOcrProfiles());
            // Tracing the two returns, the web-service handlers are attached only when a web
            // service exists and either the selected template is Pro or the camera is Visible. For
            // example, with a non-Pro template and a hidden camera, the first return is taken.
            if (SelectedQualetoTemplate is null || _webService is null || !SelectedQualetoTemplate.IsPro)
            {
                if (IsCameraEnabled != Visibility.Visible)
                {
                    return;
                }
            }

            if (_webService is null)
            {
                return;
            }

            _webService.ClientConnected += WebServiceOnClientConnected;
            _webService.WebServiceError += WebServiceOnWebServiceError;
        }

        /// <summary>
        /// The arguments arrive as top, left, bottom, right and are stored as X/Y pairs, so left
        /// becomes _startX and top becomes _startY.
        /// </summary>
        public static void SetSelectionBox(int top, int left, int bottom, int right)
        {
            _startX = left;
            _startY = top;
            _endX = right;
            _endY = bottom;
        }

        /// <summary>
        /// Each step needs the one before it: LoadLicenseFile fills the holder first, then the
        /// concurrent login may set credentials on the same licence object, and only then is
        /// validity tested.
        /// </summary>
        protected override async void OnViewAttached(object view, object context)
        {
            _eventAggregator.Subscribe(this);

            _dock = Dock;
            LoadLicenseFile();
            var useConcurrentLicenseServer = _qualetoLicense is ConcurrentLicense;
            if (useConcurrentLicenseServer)
            {
                // The login result is not checked; the attach sequence carries on whether or not
                // the concurrent login succeeded.
                await LoginToConcurrentLicenseServer();
            }

            // A Valid local status short-circuits the OR, so CheckWebServerLicense runs only when
            // the status is null or not Valid.
            if ((_licenseStatus is not null &&
                    _licenseStatus == Norvedor.Licensing.Types.LicenseStatus.Valid) ||
                    await CheckWebServerLicense())
            {
                await _eventAggregator.PublishOnUIThreadAsync(new ImageToViewerMessage(null));
                RefreshTempFolder();
                // Keeps the constructor's template and falls back to the first template only if
                // none was chosen. An empty profile or OCR list leaves the matching selection
                // null.
                SelectedQualetoTemplate ??= QualetoTemplates.FirstOrDefault();
                SelectedQualetoProfile = QualetoProfiles.FirstOrDefault();
                SelectedOcrLanguage = QualetoOcrProfiles.FirstOrDefault();
                TwainShortcuts = await _inputSettings.ReadSettings();
                await _eventAggregator.PublishOnUIThreadAsync(new ThumbnailSizeModified(_thumbnailScale));
            }

            // The shell's window stays disabled from its loading until here.
            await _eventAggregator.PublishOnUIThreadAsync(new GuiAccessEvent(false));
        }

        /// <summary>
        /// Empties the temp documents folder at the start of a licensed session. Only files
        /// directly in the folder are deleted, because GetFiles does not descend into subfolders. A
        /// missing folder is created, so later writes find it in place.
        /// </summary>
        private static void RefreshTempFolder()
        {
            var physicalPath = Common.Constants.TempDocumentsFolderPath;
            var directoryInfo = new DirectoryInfo(physicalPath);
            if (directoryInfo.Exists)
            {
                var files = directoryInfo.GetFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    files[i].Delete();
                }
            }
            else
            {
                Directory.CreateDirectory(physicalPath);
            }
        }
        /// <summary>
        /// The compare window (ICompareScreen) shows the selected item beside its processed image.
        /// </summary>
        public async void OpenCompareView(object obj)
        {
            // Any exception from UpdateComparePage is caught and dropped, so a failed compare
            // refresh leaves the screen as it was. The method contains no await and so runs
            // synchronously.
            try
            {
                UpdateComparePage();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The command parameter must be a string naming the flip. Any other parameter makes the
        /// command do nothing.
        /// </summary>
        private void FlipCommandExecute(object obj)
        {
            var attribute = obj as string;

            if (attribute is not null)
            {
                // Selected composition pages take priority over everything else, and they receive
                // the parameter in lower case. The mask editor and the documents receive it
                // unchanged.
                if (SelectedCompositionThumbnails.Any() && CompositionOperationMaskEditorVisible == false)
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    foreach (var thumb in SelectedCompositionThumbnails)
                    {
                        thumb.Flip(attribute.ToLower());
                    }

                    // Refreshes the composition's bottom panel so it shows the new state of the
                    // pages just changed.
                    SetCompositionBottomPanelDetails(SelectedCompositionThumbnails.ToList());
                }
                else
                {
                    if (OperationMaskEditorVisible)
                    {
                        // After a mask-editor transform, the selection is reset and the rectangle
                        // info refreshed, because the old selection rectangle no longer matches
                        // the transformed image.
                        MaskImageEditor.Flip(attribute);
                        MaskImageEditor.ResetSelection();
                        MaskImageEditor.RefreshRectInfo();
                    }
                    else
                    {
                        Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                        foreach (var document in Documents)
                        {
                            document.FlipAllThumbnails(attribute);
                        }
                    }
                }

                Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            }
        }
        /// <summary>
        /// Counter-clockwise is +90 here, and RotateCwCommandExecute uses -90. The three targets
        /// follow the same priority as FlipCommandExecute: selected composition pages, then the
        /// visible mask editor, then every page of every document.
        /// </summary>
        private void RotateCcwCommandExecute(object obj)
        {
            if (SelectedCompositionThumbnails.Any() && CompositionOperationMaskEditorVisible == false)
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                foreach (var thumb in SelectedCompositionThumbnails)
                {
                    thumb.Rotate(90);
                }
                SetCompositionBottomPanelDetails(SelectedCompositionThumbnails.ToList());
            }
            else
            {
                if (OperationMaskEditorVisible)
                {
                    MaskImageEditor.Rotate(90);
                    MaskImageEditor.ResetSelection();
                    MaskImageEditor.RefreshRectInfo();
                }
                else
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    foreach (var document in Documents)
                    {
                        document.RotateAllThumbnails(90);
                    }
                }
            }
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }
        /// <summary>
        /// Clockwise rotation passes -90 through the same three branches as
        /// RotateCcwCommandExecute.
        /// </summary>
        private void RotateCwCommandExecute(object obj)
        {
            if (SelectedCompositionThumbnails.Any() && CompositionOperationMaskEditorVisible == false)
            {
                Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                foreach (var thumb in SelectedCompositionThumbnails)
                {
                    thumb.Rotate(-90);
                }
                SetCompositionBottomPanelDetails(SelectedCompositionThumbnails.ToList());
            }
            else
            {
                if (OperationMaskEditorVisible)
                {
                    MaskImageEditor.Rotate(-90);
                    MaskImageEditor.ResetSelection();
                    MaskImageEditor.RefreshRectInfo();
                }
                else
                {
                    Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
                    foreach (var document in Documents)
                    {
                        document.RotateAllThumbnails(-90);
                    }
                }
            }
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
        }
        /// <summary>
        /// Runs for layout-serialization events only. Files whose path does not contain the
        /// user-specific name part (compared case-insensitively) are left untouched. For a matching
        /// file, the SavingDefaultLayout app-data value is TrueString when _savingDefaultLayout is
        /// set. Otherwise it is TrueString only for an administrator; a non-administrator saving a
        /// user layout gets FalseString.
        /// </summary>
        private void LayoutSavingCommandExecute(object o)
        {
            if (o is not LayoutSerializationEventArgs eventArgs)
            {
                return;
            }

            if (eventArgs.LayoutFilePath.IndexOf(Common.Constants.UserSpecificLayoutNameFirstPart, StringComparison.InvariantCultureIgnoreCase) < 0)
            {
                return;
            }

            if (_savingDefaultLayout)
            {
                eventArgs.AppData.SetValue(Common.Constants.SavingDefaultLayout, Common.Constants.TrueString);
                return;
            }

            eventArgs.AppData.SetValue(Common.Constants.SavingDefaultLayout, AppInfo.IsAdministrator() ? Common.Constants.TrueString : Common.Constants.FalseString);

        }

        #region Private methods 

        /// <summary>
        /// Attached to WebServiceError in the constructor; error messages raised through that event
        /// are not acted on.
        /// </summary>
        private static void WebServiceOnWebServiceError(object sender, string errorMessage)
        {
        }

        /// <summary>
        /// The view's docking control (MainDock) replaces the one created in the constructor, so the
        /// docking setup runs again against it.
        /// </summary>
        protected override async void OnViewLoaded(object view)
        {
            // Setting ThumbnailViewLoaded must come before the docking swap and the element setup
            // that follow it.
            ThumbnailViewLoaded = true;
            // The cast requires the view to be a DesktopClientMainView; any other view type throws
            // here.
            _dock = ((DesktopClientMainView)view).MainDock;
            SetupDockingInfo();
            ConfigureScreenElements();
            SubscribeToLayoutSerialization();

            // Opens the Inputs settings page when templates are configured and the General page
            // otherwise. The final ResetScreenLayoutEvent is also handled by this class, since it
            // implements IHandle<ResetScreenLayoutEvent>.
            if (_qualetoTemplatesSettings.QualetoTemplates.Any())
            {
                await _eventAggregator.PublishOnUIThreadAsync(new NavigateToSettingsEvent(SettingsType.Inputs));
            }
            else
            {
                await _eventAggregator.PublishOnUIThreadAsync(new NavigateToSettingsEvent(SettingsType.General));
            }
            await _eventAggregator.PublishOnUIThreadAsync(new ResetScreenLayoutEvent());

        }

        private static void WebServiceOnClientConnected(object sender)
        {
        }

        #endregion

        #region Licensing
        /// <summary>
        /// Besides returning ProEnabled, this stores the fetched licence holder in LicenseTypeDto
        /// as a side effect.
        /// </summary>
        private async Task<bool> IsPro()
        {
            var checkerControl = new FeatureToLicenseMapChecker(_qualetoLicense);
            var licenseHolderDto = await checkerControl.GetLicenseHolder();
            LicenseTypeDto = licenseHolderDto;

            return licenseHolderDto.ProEnabled;
        }

        /// <summary>
        /// Asks the aggregator for a bool login result. On success, it copies the stored server's
        /// user name, password and URL plus the current session's licence-holder id onto the
        /// licence, then calls Login. It returns true only when the request succeeded and both the
        /// session and the server exist; every other path returns false and leaves the licence
        /// unchanged.
        /// </summary>
        private async Task<bool> LoginToConcurrentLicenseServer()
        {
            if (await _eventAggregator.RequestAsync(typeof(bool), new LoginToConcurrentQualetoLicenseServer()))
            {
                var currentSession = _concurrentSessionSettings.GetCurrentSession();
                var server = _concurrentSessionSettings.GetServer();

                if (currentSession != null && server != null)
                {
                    _qualetoLicense.Username = server.UserName;
                    _qualetoLicense.Password = server.Password;
                    _qualetoLicense.LicenseHolderObjectId = currentSession.LicenseHolderObjectId;
                    _qualetoLicense.WebServerUrl = server.Url;
                    _qualetoLicense.Login();
                    return true;
                }
            }

            return false;
        }
        /// <summary>
        /// The injected licence (the one the Info page tests) is kept, so the concurrent login details
        /// set on it reach that page. With no local licence file, the status and the licence holder are cleared.
        /// </summary>
        private void LoadLicenseFile()
        {
            var hasLocalLicense = System.IO.File.Exists(QualetoConstants.QualetoLicenseFileName);

            if (hasLocalLicense)
            {
                // A local licence file leaves LicenseStatus as it was, so only the holder
                // information is refreshed on this path.
                LicenseTypeDto = _qualetoLicense.LicenseHolder;

                return;
            }

            LicenseStatus = null;
            LicenseTypeDto = null;
        }

        /// <summary>
        /// Null until CheckWebServerLicense obtains a licence from the web service.
        /// </summary>
        public License License => _license;

        private LicenseStatus? LicenseStatus
        {
            set => _licenseStatus = value;
            get => _licenseStatus;
        }

        /// <summary>
        /// Returns true whenever the web service returns a licence object, even one whose status is
        /// not Valid, so OnViewAttached then carries on as licensed. Missing expiration dates
        /// become empty strings rather than formatted dates.
        /// </summary>
        private async Task<bool> CheckWebServerLicense()
        {
            _license = await LoginToWebService();

            if (_license != null)
            {
                LicenseProperties = new LicensePropertiesItem
                {
                    SerialNumber = _license.SerialNumber,
                    ExpirationDate = _license.ExpirationDate?.ToString(DateFormat) ?? string.Empty,
                    MaintenanceExpirationDate = _license.MaintenanceExpirationDate?.ToString(DateFormat) ?? string.Empty,
                    LicenseDataSource = _license.LicenseDataSource.SourceStringName,
                    LicenseDataSourceDetails = _license.LicenseDataSource.SourceStringDetails,
                    LicenseStatus = _license.LicenseStatus
                };

                // Copying the status here makes a later Valid check in OnViewAttached see the
                // web-server result.
                LicenseStatus = LicenseProperties.LicenseStatus;

                return true;
            }

            return false;
        }
        #endregion
        #region Backing Fields

        #region Public Members 

        public CompositionThumbnailViewModel SelectedCompositionThumbnail
        {
            get => _selectedThumbnail;
            set
            {
                // The current page is the one marked CanChangeZoom (CanInsertBlankPage).
                _selectedThumbnail?.CanChangeZoom = false;
                // Clearing the flag on the old page before setting it on the new one keeps at most
                // one page marked. A null value leaves no page marked.
                _selectedThumbnail = value;
                _selectedThumbnail?.CanChangeZoom = true;
                NotifyOfPropertyChange(() => SelectedCompositionThumbnail);
                // CompositionThumbnail is raised too because its value follows this selection.
                NotifyOfPropertyChange(() => CompositionThumbnail);
            }
        }

        #endregion

        #region Private Members 

        /// <summary>
        /// Does nothing unless the user has the right for this list: Downloadable for documents,
        /// ExportCompositionAllowed for the composition. For documents, it forwards the change,
        /// clears the stamp, signature, initials and camera sources and images, hides their texts,
        /// and reloads the preview. For the composition, it refreshes the bottom panel for both the
        /// removed and the added items. Failures are logged with their stack trace at Info level.
        /// </summary>
        private async void SelectedThumbnailsOnCollectionChanged(NotifyCollectionChangedEventArgs e, bool isComposition)
        {
            if ((!isComposition &&
                  !UserRights.Downloadable) || (isComposition && !UserRights.ExportCompositionAllowed))
            {
                return;
            }

            try
            {
                // .ExportScanPreview marks the selected pages (IsSelected, which the page commands read) and the current one.
                await ThumbnailViewModelsCollection_OnSelectionChanged(isComposition, e);
                if (!isComposition)
                {
                    await _eventAggregator.PublishOnUIThreadAsync(e);
                    // The chained assignment runs right to left, so all six properties end up
                    // null.
                    StampSource = StampImage = SignatureSource = SignatureImage = InitialsSource = InitialsImage = null;
                    CamSource = null;
                    SignatureTextVisibility = StampTextVisibility = InitialsTextVisibility = false;
                    // The composition's current page is previewed even though the change came from
                    // the document list; a null page keeps the last preview.
                    await LoadPreviewImage(SelectedCompositionThumbnail);
                }
                else
                {
                    SetCompositionBottomPanelDetails(e.OldItems);
                    SetCompositionBottomPanelDetails(e.NewItems);
                }
            }
            catch (Exception exception)
            {
                LogUtility.Info("DesktopClient", $"Error!{exception.StackTrace}");
            }
        }

        private void ClearImageProcessingFlags()
        {
            IsBinarization = false;
            IsDeleteBorder = false;
            IsDeleteEmptyPages = false;
            IsDeleteWhiteSpace = false;
            IsOrientation = false;
            IsDeskew = false;
            IsDenoise = false;
            IsSmoothing = false;
            IsPunchHoleRemoval = false;
            IsInvertText = false;
            IsDotRemoval = false;
            IsLineRemoval = false;
        }

        /// <summary>
        /// Each flag reflects whether the selected thumbnail's processing chain contains the
        /// matching operation. SelectedCompositionThumbnail must be non-null here.
        /// </summary>
        private void SetImageProcessingFlags()
        {
            IsBinarization = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.Binarization);
            IsDeleteBorder = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.DeleteBorder);
            IsDeleteEmptyPages = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.RemoveBlank);
            IsDeleteWhiteSpace = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.DeleteWhiteSpace);
            IsOrientation = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.Orientation);
            IsDeskew = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.Deskew);
            IsDenoise = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.Denoise);
            IsSmoothing = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.Sharpen);
            IsPunchHoleRemoval = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.RemovePunchHole);
            IsInvertText = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.InvertText);
            IsDotRemoval = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.DotRemoval);
            IsLineRemoval = SelectedCompositionThumbnail.ImageProcessingChain.Contains(ImageOperation.LineRemoval);
        }

        /// <summary>
        /// A null argument keeps the previously previewed thumbnail, and with neither a blank page
        /// is shown. The stamp, signature and initials sources become the marker "yes" only when
        /// the thumbnail has image bytes, and null otherwise.
        /// </summary>
        private async Task LoadPreviewImage(ThumbnailViewModelBase last)
        {
            CropEnabled = false;
            _lastPreviewImageVm = last ?? _lastPreviewImageVm;
            InitialsSource = _lastPreviewImageVm?.RawData?.Length > 0 ? "yes" : null;
            StampSource = _lastPreviewImageVm?.RawData?.Length > 0 ? "yes" : null;
            SignatureSource = _lastPreviewImageVm?.RawData?.Length > 0 ? "yes" : null;

            Stream stream;

            if (_lastPreviewImageVm == null)
            {
                using (var blankPage = BlankPage)
                    stream = new MemoryStream(blankPage.GetBytes());
            }
            else
            {
                if (_lastPreviewImageVm is ThumbnailViewModel currentVM)
                {
                    //at this point the pages should be merged toghether in composition
                    if (currentVM.ActionHistory?.GetActionCount() > 0)
                    {
                        await MergeHistoryImagesWithCurrentImageAsync(currentVM);
                    }
                }
                // Thumbnails that belong to a loaded document get the document name prefixed, as
                // in "scan.pdf - Page 2"; others show their caption alone.
                if (Documents.FirstOrDefault(x => x.Thumbnails.Contains(_lastPreviewImageVm)) is { } doc)
                {
                    PreviewCaption = $"{doc.FileName} - {_lastPreviewImageVm.Caption}";
                }
                else
                {
                    PreviewCaption = _lastPreviewImageVm.Caption;
                }

                stream = new MemoryStream(_lastPreviewImageVm.RawData);
            }

            Bitmap newBitmap;
            try
            {
                newBitmap = new Bitmap(stream);
            }
            catch (ArgumentException)
            {
                // Bytes that are not a readable image raise ArgumentException and fall back to a
                // blank page instead of failing the preview.
                newBitmap = BlankPage;
            }

            // The previous preview bitmap is disposed before it is replaced. The viewer receives a
            // clone, so it never holds newBitmap itself, which is disposed once cloned.
            _tempPreviewImage?.Dispose();
            _tempPreviewImage = newBitmap.Clone() as Bitmap;
            newBitmap.Dispose();

            await _eventAggregator.PublishOnUIThreadAsync(new ImageToViewerMessage(_tempPreviewImage));

            if (_tempPreviewImage != null)
            {
                CropEnabled = true;
                TempImageWidth = _tempPreviewImage.Width.ToString();
                TempImageHeight = _tempPreviewImage.Height.ToString();
                // The flags depend on `last`, not on the remembered thumbnail. A document
                // thumbnail clears them. A composition page with no composition action loads them
                // from its chain and adopts its rotation if non-zero. Inserted, deleted or
                // splitter pages, or a null argument, leave them unchanged.
                if (last is ThumbnailViewModel thumbnailViewModel)
                {
                    ClearImageProcessingFlags();
                }
                else if (last is CompositionThumbnailViewModel compositionThumbnail
                         && compositionThumbnail.CompositionAction == null)
                {
                    SetImageProcessingFlags();

                    if (compositionThumbnail.Rotation != 0)
                    {
                        RotationAngle = compositionThumbnail.Rotation;
                    }
                }
            }
            else
            {
                ClearImageProcessingFlags();
            }
        }

        /// <summary>
        /// The selection is copied with ToArray because inserting into CompositionThumbnails
        /// changes the collection. Each copy takes a fresh JPEG blank page and is marked Insert,
        /// with rotation, signing, initials and edit display reset. It goes in at the selected
        /// page's index, so the selected page moves down: a selection at index 3 puts the blank
        /// page at 3 and moves the selected page to 4.
        /// </summary>
        private void InsertBlankPageCommandExecute(object obj)
        {
            foreach (var thumbnailVM in SelectedCompositionThumbnails.ToArray())
            {
                var bmp = BlankPage;
                var imageStream = new MemoryStream();
                bmp.Save(imageStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                var thumbnail = thumbnailVM.Copy();

                thumbnail.RawData = imageStream.ToArray();
                thumbnail.CompositionAction = CompositionActionType.Insert;
                thumbnail.Rotation = 0;
                thumbnail.Sign = false;
                thumbnail.Initial = false;
                thumbnail.IsShowingEdits = false;
                thumbnail.Caption = string.Format(Constants.BlankPageCaptionTemplate, thumbnail.DisplayPageNumber);

                CompositionThumbnails.Insert(CompositionThumbnails.IndexOf(thumbnailVM), thumbnail);
            }
        }

        /// <summary>
        /// Inserts a splitter before each selected page, working on a snapshot for the same reason
        /// as the blank-page insert. The splitter has no image, and its page numbers are index + 1,
        /// so a selection at index 0 with scale 2 yields page 1 at size 94. The two log lines
        /// bracket the operation with timestamps.
        /// </summary>
        private void InsertSplitterPageCommandExecute(object obj)
        {
            LogUtility.Info( $"Before InsertSplitterPage COunter{DateTime.Now}");
            foreach (CompositionThumbnailViewModel thumbnailVM in SelectedCompositionThumbnails.ToArray())
            {
                var index = CompositionThumbnails.IndexOf(thumbnailVM);

                CompositionThumbnails.Insert(index, new CompositionThumbnailViewModel(null, index + 1, 47 * _thumbnailScale, _eventAggregator, index + 1) { CompositionAction = CompositionActionType.InsertSplitter, Caption = Common.Constants.SplitterPageCaption });
            }

            LogUtility.Info($"After InsertSplitterPage COunter{DateTime.Now}");
        }

        private void ClearCompositionExecute(object obj)
        {
            CompositionThumbnails.Clear();
        }

        private void UndoDeletePagesCommandExecute(object obj)
        {
            // ToList takes the deleted pages before any UndoDelete runs, so restoring a page
            // cannot disturb the iteration. The trash is emptied afterwards.
            foreach (var page in CompositionThumbnails.Where(p => p.IsDeleted).ToList()) page.UndoDelete();
            ThumbnailsTrash.Clear();
        }

        /// <summary>
        /// Pages are not removed: each selected composition page is only marked Delete, which is
        /// how the undo command finds them again through IsDeleted. Selected document thumbnails
        /// lose their composition action, and the bottom panel is refreshed for the marked pages.
        /// </summary>
        private void DeletePagesCommandExecute(object obj)
        {
            ThumbnailsTrash.Add(SelectedCompositionThumbnails);
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            foreach (var thumbnail in SelectedCompositionThumbnails)
            {
                thumbnail.CompositionAction = CompositionActionType.Delete;
            }

            foreach (var thumb in SelectedThumbnails)
            {
                thumb.CompositionAction = null;
            }
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Arrow;
            SetCompositionBottomPanelDetails(SelectedCompositionThumbnails.ToList());
        }

        #region Events

        private async void CompositionDroppedCommandExecute(object obj)
        {
            if (obj is DragEventArgs args)
            {
                // The drag data must hold the composition-thumbnail format as an enumerable of
                // thumbnails; each item is cast to ThumbnailViewModelBase.
                await HandleDroppedCompositionThumbnails(((IEnumerable)args.Data.GetData(Common.Constants.CompositionThumbnail)).Cast<ThumbnailViewModelBase>());
            }
        }

        /// <summary>
        /// Every item must be a ThumbnailViewModel, or Cast throws. Items with no thumbnail image
        /// are skipped, and the rest are copied in page order with the copy suffix added to their
        /// captions. The copies are appended at the end of the composition, so dropping pages 3 and
        /// 1 appends copies of 1 and then 3. Start and end are logged with the elapsed
        /// milliseconds.
        /// </summary>
        private async Task HandleDroppedCompositionThumbnails(IEnumerable<object> thumbnails)
        {
            var startTime = DateTime.Now;
            LogUtility.Info( $"Before HandleDroppedCompositionThumbnails {startTime}");
            var actualThumbs = thumbnails
                .Cast<ThumbnailViewModel>()
                .Where(x => x.Thumbnail != null)
                .OrderBy(x => x.PageNumber)
                .Select(x =>
                {
                    var compThumb = x.Copy();

                    compThumb.Caption += Common.Constants.Copy;

                    return compThumb;
                })
                .ToList();

            await AddNewThumbnail(actualThumbs, CompositionThumbnails.Count);
            LogUtility.Info(
                $"After HandleDroppedCompositionThumbnails {DateTime.Now} ElapsedTime{(DateTime.Now - startTime).TotalMilliseconds}");
        }
        #endregion

        #endregion
        #endregion
    }
}
