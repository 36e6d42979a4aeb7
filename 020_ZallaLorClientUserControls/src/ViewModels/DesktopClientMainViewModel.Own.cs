using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Caliburn.Micro;
using Telerik.Windows.Controls;
using ZallaLor.Client.Settings;
using ZallaLor.Client.UserControls.Helpers;

namespace ZallaLor.Client.UserControls.ViewModels
{
    // The class's own members the pieces read and none holds, written from their callers.
    public partial class DesktopClientMainViewModel
    {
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
            _eventAggregator.PublishOnUIThread(new Events.StatusBarUpdateEvent((int)StatusbarSection.DocumentName, Properties.Resources.Documents, documents.Count.ToString()));

        private void SetOutputInfo(ICollection<Document> documents) =>
            _eventAggregator.PublishOnUIThread(new Events.StatusBarUpdateEvent((int)StatusbarSection.PageCount, DesktopClientMainPage.StatusBarPages, documents.Sum(d => d.Thumbnails.Count).ToString()));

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
        public bool CompositionOperationMaskEditorVisible => OperationMaskEditorVisible && SelectedThumbnail != null;

        // The bottom panel tells how many pages the change touched and the composition's page count.
        private void SetCompositionBottomPanelDetails(IList thumbnails)
        {
            if (thumbnails == null)
                return;
            UpdateMainCompositionToolbox();
            _eventAggregator.PublishOnUIThread(new Events.StatusBarUpdateEvent((int)StatusbarSection.PageCount, DesktopClientMainPage.StatusBarPages,
                $"{thumbnails.Count}/{CompositionThumbnails?.Count ?? 0}"));
        }

        public bool ThumbnailViewLoaded { get; private set; }

        // The pane captions and buttons follow the licence and the output settings once the view is there.
        private void ConfigureScreenElements()
        {
            HideDocumentPane = _qualetoTemplatesSettings.QualetoTemplates.Any() ? Visibility.Visible : Visibility.Collapsed;
            Refresh();
        }

        // The user's layout is written when the workspace closes.
        private void SubscribeToLayoutSerialization()
        {
            Deactivated -= SaveLayoutOnClose;
            Deactivated += SaveLayoutOnClose;
        }

        private void SaveLayoutOnClose(object sender, DeactivationEventArgs e)
        {
            if (e.WasClosed)
                SaveLayout(GetLayoutPath());
        }

        // Captured signature/stamp/initials data of the page shown ("yes" when the page holds data), and the camera's image.
        private object _stampSource, _signatureSource, _initialsSource, _camSource;
        public object StampSource { get => _stampSource; set => Set(ref _stampSource, value); }
        public object SignatureSource { get => _signatureSource; set => Set(ref _signatureSource, value); }
        public object InitialsSource { get => _initialsSource; set => Set(ref _initialsSource, value); }
        public object CamSource { get => _camSource; set => Set(ref _camSource, value); }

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
    }
}
