/*
 * Handles drag-and-drop into the main view model, saving the composition in several formats,
 * hot-folder watching, camera capture, and clearing or removing documents. Dropped objects are
 * routed by runtime type: documents go to the document manager, thumbnails are copied into
 * CompositionThumbnails, nested collections recurse, and file-drop lists become path arrays that
 * load files or top-level folder contents. Saving asks for a target path through GetFileName, then
 * writes a snapshot of the composition thumbnails, and ProcessSaveFile can clear the composition
 * afterwards. _documentManager.LoadExisting is switched on around drop handling and switched back
 * to false when it ends. Settings updates reload profiles and rebuild every folder watcher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using Caliburn.Micro;
using NLog;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Settings;
using ZallaLor.Client.Settings.Enums;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Properties;
using ZallaLor.Common;
using Directory = System.IO.Directory;
using Path = System.IO.Path;
using ZallaLor.SystemTypes;
using ZallaLor.WebService.Json.Dto;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.FileDialogs;
using Saraff.Twain;
using System.Collections.Concurrent;
using System.Windows.Controls;
using ZallaLor.Client.UserControls.Views;
using Telerik.Windows.Controls.GridView;
using ZallaLor.Client.Common;
using System.Xml.Linq;
using ZallaLor.Ui.Common.Types;
using Qualeto.Connectors;
using Qualeto.Connector.RenmeNex;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        /// <summary>
        /// Replaces every composition thumbnail with a freshly built view model that carries over
        /// the old flags and renumbers positions from 1, so three thumbnails get 1, 2 and 3. A null
        /// collection yields an empty one.
        /// </summary>
        private void ReloadCompositionThumbnails()
        {
            var compositionet = CompositionThumbnails ?? new BindableCollection<CompositionThumbnailViewModel>();
            var newCompositionet = new BindableCollection<CompositionThumbnailViewModel>();
            int initX = 1;
            foreach (var vm in compositionet)
            {
                // Only thumbnails that are still empty and have a document ask that document to
                // regenerate its thumbnails at the current scale.
                if (vm.LoadState == ThumbnailLoadState.Empty && vm.Document != null)
                {
                    vm.Document.ReloadThumbnails(_thumbnailScale);
                }

                // The size argument follows the current scale, so a scale of 2 gives 94.
                var newVm = new CompositionThumbnailViewModel(vm.Document, vm.PageNumber, 47 * _thumbnailScale, _eventAggregator, initX++)
                {
                    IsLoading = false,
                    LoadState = vm.LoadState,
                    CreativeMode = vm.CreativeMode,
                    DisableCreativeMode = vm.DisableCreativeMode,
                    IsCurrentDocument = vm.IsCurrentDocument,
                    IsDocBinary = vm.IsDocBinary,
                    IsExcel = vm.IsExcel,
                    IsLandscape = vm.IsLandscape,
                    IsMetadata = vm.IsMetadata,
                    IsRemove = vm.IsRemove,
                    IsRotary = vm.IsRotary,
                    IsScanned = vm.IsScanned,
                    IsSelected = vm.IsSelected,
                    RowMetadata = vm.RowMetadata,
                };
                var newVmAsBase = (newVm as ThumbnailViewModelBase);
                newVmAsBase.IsStateMashine = vm.IsStateMashine;
                newVmAsBase.IsScanning = vm.IsScanning;
                newVmAsBase.OriginalImage = vm.OriginalImage;
                newVmAsBase.IsShipment = vm.IsShipment;
                newVmAsBase.IsSignature = vm.IsSignature;


                newCompositionet.Add(newVm);
            }
            // The collection instance itself is swapped, so bindings are told about the new
            // instance explicitly.
            CompositionThumbnails = newCompositionet;
            NotifyOfPropertyChange(nameof(CompositionThumbnails));
        }

        /// <summary>
        /// Applies the single-item drop rules to each element of a dropped collection. Elements of
        /// any other type are skipped. CompositionThumbnailViewModel is tested before
        /// ThumbnailViewModelBase because it converts to that base type, so swapping the tests
        /// would send composition thumbnails to the generic branch.
        /// </summary>
        private async Task HandleDroppedCompositionDocuments(IEnumerable<object> documents)
        {
            // Existing documents are added with LoadExisting set only when a web service instance
            // is present. The flag is reset to false at the end.
            _documentManager.LoadExisting = RenmeNexProvider.RenmeNexWebService != null;
            foreach (var obj in documents)
            {
                if (obj is Document)
                {
                    var doc = (obj as Document);
                    _documentManager.AddExistingDocument(doc);
                }
                else if (obj is CompositionThumbnailViewModel)
                {
                    var comp = (obj as CompositionThumbnailViewModel);
                    // A copy is added, so the dragged view model stays with its source list.
                    var copy = comp.Copy();
                    CompositionThumbnails.Add(copy);

                }
                else if (obj is ThumbnailViewModelBase)
                {
                    var thumb = (obj as ThumbnailViewModelBase);

                    var copy = thumb.Copy();

                    await Task.Run(() => { CompositionThumbnails.Add(copy); });
                }
            }
            _documentManager.LoadExisting = false;
        }
        /// <summary>
        /// Command handler for drops, declared async void so it can await. Branch order matters:
        /// specific view-model types come first, then collections, then Windows file-drop data,
        /// then path arrays.
        /// </summary>
        private async void DroppedCommandExecute(object obj)
        {
            _documentManager.LoadExisting = RenmeNexProvider.RenmeNexWebService != null;
            if (obj is Document)
            {
                var doc = (obj as Document);
                _documentManager.AddExistingDocument(doc);
            }
            else if (obj is CompositionThumbnailViewModel)
            {
                var comp = (obj as CompositionThumbnailViewModel);
                var copy = comp.Copy();
                CompositionThumbnails.Add(copy);
            }
            else if (obj is ThumbnailViewModelBase)
            {
                var thumb = (obj as ThumbnailViewModelBase);

                var copy = thumb.Copy();
                await Task.Run(() => { CompositionThumbnails.Add(copy); });
            }
            else if (obj is IEnumerable<object> && !(obj is string[]))
            {
                // A string[] also counts as IEnumerable<object> through array covariance, which is
                // why the condition above excludes it. Without that, dropped paths would land here
                // and match none of the per-item types.
                await HandleDroppedCompositionDocuments(obj as IEnumerable<object>);
            }
            else if (obj is DataObject dataObject && dataObject.ContainsFileDropList())
            {
                //this converts file list to array list which is required to convert obj to an object enumerable
                ArrayList al = new ArrayList(dataObject.GetFileDropList());

                // The file paths are handed over as a string array, so they are handled by the
                // path branch below.
                DroppedCommandExecute((string[])al.ToArray(typeof(string)));
            }
            else if (obj is string[] paths)
            {
                // Collects every dropped path, files and folders alike, for the upload screen
                // after loading.
                var newPaths = new List<string>();
                foreach (var path in paths)
                {
                    RadProgressWindow progressWindow = null;
                    // Only a folder gets a progress window. It is indeterminate and closes once
                    // its files have been queued.
                    if (Directory.Exists(path))
                    {
                        progressWindow = new RadProgressWindow
                        {
                            Owner = Owner,
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Message = Resources.ProgressMessageScanning,
                            IsCancelable = true,
                            IsIndeterminate = true
                        };
                        progressWindow.Show();
                    }

                    // Only top-level files of the directory are loaded; subfolders are not
                    // traversed. A dropped file is loaded itself.
                    if (Directory.Exists(path))
                    {
                        AddFilesInDirectory(path);
                    }
                    else
                    {
                        // A plain path is handed to the document manager as a dropped file, at the
                        // current thumbnail scale.
                        _documentManager.AddDocument(path, FileSource.Dropped, true, _thumbnailScale);
                    }
                    if (Directory.Exists(path))
                    {
                        progressWindow?.Close();
                    }
                    // After the loop, only paths that begin with the stored last-open location go
                    // to the upload screen. The default string StartsWith match is case- and
                    // culture-sensitive.
                    newPaths.Add(path);

                }

                //Remove any directories outside of documents directory;
                _uploadScreen?.LoadDocuments(newPaths.Where(x => x.StartsWith(_inputSettings.LastFileOpenLocation)).ToArray());
            }
            // Restores the default so later, non-drop additions are not treated as existing
            // documents.
            _documentManager.LoadExisting = false;
        }

        /// <summary>
        /// Adds each file with the same source, flag and scale as a single dropped file, so folder
        /// and file drops load the same way.
        /// </summary>
        private void AddFilesInDirectory(string path)
        {
            foreach (var file in Directory.GetFiles(path, "*.*", SearchOption.TopDirectoryOnly))
            {
                _documentManager.AddDocument(file, FileSource.Dropped, true, _thumbnailScale);
            }
        }

        private void ClearDocumentsCommandExecute(object obj)
        {
            ClearDocuments();
        }

        /// <summary>
        /// The searchable-PDF command saves in the PdfA format.
        /// </summary>
        public void SaveSearchablePdfCommandExecute(object obj)
        {
            SaveFilesAs(SaveFormat.PdfA);
        }

        public void SaveAsPdfCommandExecute(object obj)
        {
            SaveFilesAs(SaveFormat.Pdf);
        }

        public void SaveAsDocxCommandExecute(object obj)
        {
            SaveFilesAs(SaveFormat.Docx);
        }

        public void SaveAsXlsxCommandExecute(object obj)
        {
            SaveFilesAs(SaveFormat.Xlsx);
        }

        /// <summary>
        /// Asks for a save path and returns null when the user cancels, when no profile exists, or
        /// when the chosen folder is blocked. With no selected profile, the profile named "Generic"
        /// is selected as a side effect.
        /// </summary>
        private string GetFileName(SaveFormat saveFormat)
        {
            var profile = SelectedProfile ?? _profilesSettings.QualetoProfiles.Where(x => x.ProfileName == "Generic").FirstOrDefault();
            SelectedProfile = profile;
            if (SelectedProfile == null)
            {
                // Neither a selected profile nor a "Generic" profile exists, so no dialog is
                // shown.
                return null;
            }
            var directoryName = (SelectedProfile != null && Directory.Exists(SelectedProfile.CompositionDefaultFolder)) ? _lastPath : SelectedProfile.CompositionDefaultFolder;

            // The file-type filter follows the requested format, with the text filter as the
            // fallback.
            var saveFileDialog = new RadSaveFileDialog
            {
                Owner = Owner,
                InitialDirectory = directoryName,
                ExpandToCurrentDirectory = true,
                DefaultExt = ".txt",
                Filter = saveFormat == SaveFormat.Txt ? Resources.SupportedTextFilter :
                    saveFormat == SaveFormat.Xlsx ? Resources.SupportedExcelFilter :
                    saveFormat == SaveFormat.Docx ? Resources.SupportedWordFilter :
                    saveFormat == SaveFormat.Pdf ? Resources.SupportedPdfFilter : Resources.SupportedTextFilter,

            };
            saveFileDialog.DirectoryRequesting += Dialog_DirectoryRequesting;
            var result = saveFileDialog.ShowDialog();
            // Treats a null dialog result the same as an explicit cancel.
            if (result == false || !result.HasValue)
            {
                return null;
            }
            //Bruke gpolicy for å sjekke i hvilken mappe lagringen ble gjort.
            var directoryName1 = Path.GetDirectoryName(saveFileDialog.FileName);
            // Rejects the folder when any entry of DrivesToFilter appears anywhere in the folder
            // path as a substring, and shows the no-access alert.
            if (ZallaLor.Client.UserControls.Helpers.GroupPolicyDrive.DrivesToFilter.Any(d => directoryName1.Contains(d)))
            {
                RadWindow.Alert(new DialogParameters { Header = DisplayName, Content = Resources.NoAccess, Owner = Owner });
                return null;
            }
            // Remembers the folder only after a path has been accepted.
            _lastPath = directoryName1;
            return saveFileDialog.FileName;
        }

        /// <summary>
        /// Fire-and-forget save started by the four save commands. It returns silently when there
        /// is no composition or no path was chosen.
        /// </summary>
        private async void SaveFilesAs(SaveFormat saveFormat)
        {
            if (CompositionThumbnails == null)
            {
                return;
            }
            var outPutFile = GetFileName(saveFormat);
            if (outPutFile == null)
            {
                return;
            }

            // The whole composition is saved as one document from a snapshot of the current
            // thumbnails.
            await SaveCompositionThumbnailsAsync(outPutFile, CompositionThumbnails.ToList(), saveFormat, SelectedQualetoTemplate?.ImageProcessingEnabled == true);
        }

        /// <summary>
        /// Text-like formats (Docx, Xlsx, Txt) are exported through an awaited stream export. Other
        /// formats go to a background save that is not awaited here.
        /// </summary>
        private async Task ProcessSaveFile(List<Document> documents, string outPutFile, SaveFormat saveFormat)
        {
            if (saveFormat == SaveFormat.Docx || saveFormat == SaveFormat.Xlsx || saveFormat == SaveFormat.Txt)
            {
                foreach (var document in documents)
                {
                    // Before the stream export, each document is set to synchronous processing,
                    // without page numbers, and with no rejected provider.
                    document.IsAsync = false;
                    document.UsePageNumbers = false;
                    document.RejectedRenmeNexProvider = null;
                }
                var stresult = await documents.StreamExportAsync(CultureInfo.CurrentCulture, _eventAggregator, CancellationToken.None, outPutFile, saveFormat);
                // A failed export shows the exception message when one exists, and returns before
                // the composition-clearing step.
                if (stresult.Item1 == false)
                {
                    if (stresult.Item2 != null)
                        RadWindow.Alert(new DialogParameters { Header = Resources.DocumentSave, Content = stresult.Item2.Message, Owner = Owner });
                    return;
                }
            }
            else
            { 

            // Because this call is not awaited, the optional clearing below runs as soon as the
            // background save has been started.
            documents.ProcessSaveFileInBackground(CultureInfo.CurrentCulture, _eventAggregator, CancellationToken.None, outPutFile, saveFormat, SelectedQualetoTemplate);
            }
            // When the setting asks for it, empties the composition and leaves composition mode
            // after the save.
            if (_inputSettings.ClearCompositionAfterSave == true)
            {
                CompositionThumbnails.Clear();
                IsCompositionMode = false;
            }
        }
        private void RemoveDocumentsCommandExecute(object obj)
        {
            RemoveDocuments();
        }

        /// <summary>
        /// Re-evaluates CanRemoveDocuments on selection changes, except while the first added item
        /// or the current document is still pending.
        /// </summary>
        private void SelectedDocumentsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && ((Document)e.NewItems[0]).State == DocumentState.Pending)
                return;

            if (SelectedDocument != null && SelectedDocument.State == DocumentState.Pending)
                return;

            NotifyOfPropertyChange( () => CanRemoveDocuments);
        }

        private void StartWatchers()
        {
            if (_folderWatchers != null && _folderWatchers.Count > 0)
            {
                foreach (var folderWatcher in _folderWatchers)
                {
                    folderWatcher.Dispose();
                }
                var item = _folderWatchers[0] as FolderWatcher;
                if (item != null && item.FileSystemWatcher != null)
                {
                    item.Dispose();
                    item.FileSystemWatcher?.Dispose();
                    item.FileSystemWatcher = null;
                }

            }
            // The list is emptied and refilled with one new watcher per configured hot folder,
            // disabled ones included. StartWatcher decides whether each watcher actually starts.
            _folderWatchers?.Clear();

            // Without input settings or hot folders, no watcher is created.
            if (_inputSettings?.HotFolders == null)
                return;
            foreach (var hotFolder in _inputSettings.HotFolders)
            {
                var newFolderWatcher = new FolderWatcher(_fileRepository);
                _folderWatchers?.Add(newFolderWatcher);
                StartWatcher(
                    newFolderWatcher,
                    hotFolder.IsEnabled,
                    hotFolder.AutoLoadFolder,
                    hotFolder.AutoLoadFilter,
                    hotFolder.AutoLoadExistingDocuments);
            }
        }



        /// <summary>
        /// Starts one watcher, or disposes it when the hot folder is disabled or has no folder. A
        /// blank filter is built from the server's supported formats, and "*.*" is the last
        /// fallback.
        /// </summary>
        private void StartWatcher(FolderWatcher folderWatcher, bool isEnabled, string autoLoadFolder, string filter, bool loadExistingDocuments)
        {
            try
            {

                if (!isEnabled || string.IsNullOrWhiteSpace(autoLoadFolder))
                {
                    if (folderWatcher.FileSystemWatcher != null)
                    {
                        folderWatcher.Dispose();
                    }
                    return;
                }
                if (string.IsNullOrWhiteSpace(filter))
                {
                    if (_webService?.ServerInformation?.SupportedDocumentFormats != null)
                    {
                        // Joins the server's format patterns into one string with " | " between
                        // entries.
                        filter = _webService.ServerInformation.SupportedDocumentFormats.Aggregate(string.Empty, (current, next) => current + next + " | ");
                        filter = filter.Trim(new[] { ' ' });
                    }

                }
                // Covers both a blank configured filter and a server that reports no formats.
                if (string.IsNullOrWhiteSpace(filter))
                {
                    filter = "*.*";
                }
                folderWatcher.StartWatching(autoLoadFolder, filter, loadExistingDocuments);
            }
            catch (Exception ex)
            {
                // The error is logged and shown but not rethrown, so StartWatchers goes on to the
                // remaining hot folders.
                Logger.Error(ex.GetFullExceptionDetails());
                RadWindow.Alert(new DialogParameters
                {
                    Header = DisplayName,
                    Content = $"{Resources.WatchFolderFailure}{Environment.NewLine}{ex.GetFullExceptionDetails()}",
                    Owner = Owner
                });
            }
        }

        /// <summary>
        /// Profiles are reloaded before the watchers are rebuilt from the updated settings.
        /// </summary>
        public void Handle(SettingsUpdatedEvent message)
        {
            ReloadProfiles();
            StartWatchers();
        }

        private bool CheckCloudRegistration()
        {
            // A cloud key is required only for the Cloud capture pack. Every other pack passes
            // straight away.
            if (SystemManager.Instance.CurrentCapturePack != CapturePackType.Cloud)
            {
                return true;
            }
            // A cloud key that is already stored passes without any prompt.
            if (!string.IsNullOrWhiteSpace(ServiceManager.Instance.CloudKey))
            {
                return true;
            }
            // Shows the registration dialog. Confirming it succeeds only if a cloud key is stored
            // afterwards. Closing it any other way shows a cancel alert and returns false.
            var registrationScreen = IoC.Get<IRegisterClient>();
            var result = _windowManager.ShowDialog(registrationScreen);
            if (result == true)
            {
                return string.IsNullOrWhiteSpace(ServiceManager.Instance.CloudKey) ? false : true;
            }
            RadWindow.Alert(new DialogParameters { Header = DisplayName, Content = Resources.RegistrationCancled, Owner = Owner });
            return false;
        }

        /// <summary>
        /// Opens the camera capture dialog once. The IsCameraViewShowing flag blocks a second
        /// opening, and a failed cloud-registration check stops it entirely. The watchers are
        /// restarted afterwards with a flag telling whether capture was canceled.
        /// </summary>
        private async Task OpenCameraView()
        {
            if (!CheckCloudRegistration())
            {
                return;
            }
            if (IsCameraViewShowing)
                return;
            IsMultiScan = true;
            IsCameraViewShowing = true;
            bool isCancel = false;


            // Subscribed before the modal dialog opens and removed in the finally block, so
            // closing the dialog can trigger cleanup in CameraView_Deactivated.
            CameraScan.Deactivated += CameraView_Deactivated;
            try
            {

                CameraScan.RemoveEmbeddedBarcodeTaggingDocument();
                // Scanning side 0 and flatbed mode are set before each opening.
                CameraScan.ScannerFlatBedMode = true;

                if (SelectedDocument?.Photo != null)
                {
                    ClearSelection();
                }
                CameraScan.ScanSide = 0;
                _windowManager.ShowDialog(CameraScan);
            }

            catch (Exception ex)
            {
                // Only the error whose message is exactly "NoCameraFound" gets an alert and a
                // watcher restart. Other exceptions are caught without action.
                if (ex.Message == "NoCameraFound")
                {
                    RadWindow.Alert(Resources.NoCameraFound);
                    isCancel = true;
                    RunWatchers(isCancel);
                }
            }
            finally
            {
                // Runs on every exit so the camera view can be opened again and the device is
                // released.
                IsCameraViewShowing = false;
                CameraScan.Deactivated -= CameraView_Deactivated;
                CameraScan.IsClosed = true;
                CameraScan.CleanUpDevice();
            }
            // A dialog result of false counts as a canceled capture.
            if (CameraScan.DialogResult == false)
            {
                RadWindow.Alert(Resources.AcquireCanceled);
                isCancel = true;
            }

            RunWatchers(isCancel);
        }

        /// <summary>
        /// Reacts only when the camera view is closed while still marked as showing. It unhooks
        /// itself, cancels any TWAIN acquisition, releases the device and removes temporary files.
        /// </summary>
        private async void CameraView_Deactivated(object sender, DeactivationEventArgs e)
        {
            if (e.WasClosed && IsCameraViewShowing)
            {
                try
                {
                    try
                    {
                        CameraScan.Deactivated -= CameraView_Deactivated;
                    }
                    catch
                    { }

                    if (_twain != null) _twain.Cancel = true;
                    CameraScan.CleanUpDevice();
                    _fileRepository.CleanTemporaryFiles();

                    //To unlock the settingsview
                    IsMultiScan = false;

                    // Polls every 50 ms until the camera reports the image as sent, then resets
                    // that flag for the next capture.
                    while (CameraScan.ImageHasBeenSent == false)
                    {
                        //to let the camera finish taking the photo
                        await Task.Delay(50);

                    }
                    CameraScan.ImageHasBeenSent = false;
                    OnCameraViewDeactivated();
                }
                catch
                { }
            }
        }

        /// <summary>
        /// Hides the profile list. Picking the already-selected profile first reloads its default
        /// layout. An unknown name leaves SelectedProfile null and SelectedProfileName unchanged.
        /// </summary>
        private void SwitchProfile(string profileName)
        {
            ProfilesVisibility = Visibility.Hidden;

            if (SelectedProfile != null && profileName == SelectedProfile.ProfileName)
            {
                LoadDefaultLayout(SelectedProfile?.ProfileName);
            }

            SelectedProfile = _profilesSettings?.QualetoProfiles.FirstOrDefault(x => x.ProfileName == profileName);

            if (SelectedProfile != null)
                SelectedProfileName = SelectedProfile.ProfileName;
        }

        /// <summary>
        /// With at least one selected image, applies the barcode or shipping filter, then draws a
        /// random index from 0 up to one less than the filter count. An index of 0 gives an empty
        /// string. Any other index gives the name of the filter whose TypeInt equals that index.
        /// </summary>
        private Task<string> ImageProcessing(bool isBarcode)
        {
            if (SelectedImages != null && SelectedImages.Count > 0)
            {
                Random r = new Random();
                string res = string.Empty;

                if (isBarcode)
                    ImageProcessingFilter("BARCODE");
                else
                    ImageProcessingFilter("SHIPPING");

                int select = r.Next(0, ImageProcessingFilter().Count);
                if (select != 0)
                {
                    res = ImageProcessingFilter().FirstOrDefault(x => x.TypeInt == select).TypeName;
                }

                return Task.FromResult(res);
            }

            return Task.FromResult(string.Empty);
        }

        /// <summary>
        /// Stores the folder of the given path as the last open location. Errors while saving the
        /// settings are ignored.
        /// </summary>
        private void PersistLastDirectory(string path)
        {
            try
            {
                _inputSettings.LastFileOpenLocation = Path.GetDirectoryName(path);
                _inputSettings.Save();
            }
            catch
            {
            }
        }

        public void ReloadHotFolders()
        {
            StartWatchers();
        }

        /// <summary>
        /// Refuses to clear while any document is pending. Otherwise it asks for confirmation, and
        /// the callback clears only when Yes is chosen.
        /// </summary>
        public void ClearDocuments()
        {
            if (Documents.Any(d => d.State == DocumentState.Pending))
            {
                RadWindow.Alert(new DialogParameters { Header = DisplayName, Content = Resources.CannotClearDocuments, Owner = Owner });
                return;
            }

            RadWindow.Confirm(new DialogParameters
            {
                Header = Resources.AreYouSure,
                Content = Resources.ClearQuestion,
                Closed = new EventHandler<WindowClosedEventArgs>(
                           delegate (object dialogueSender, WindowClosedEventArgs dialogueArgs)
                           {
                               if (dialogueArgs.DialogResult == true)
                               {
                                   DoClearDocuments();
                               }
                           }),
                Owner = Owner,
                OkButtonContent = Resources.Yes,
                CancelButtonContent = Resources.No
            });
        }

        /// <summary>
        /// Forwards the removal to the upload screen using the file's full name.
        /// </summary>
        public void Handle(RemoveUploadEvent message)
        {
            _uploadScreen.RemoveDocument(message.FullName);
        }

        /// <summary>
        /// Removes every composition thumbnail that belongs to the given document.
        /// </summary>
        private void CleanupDocumentComposition(Document document)
        {
            if (CompositionThumbnails == null || !CompositionThumbnails.Any())
            {
                return;
            }
            // The matches are copied to a list first, so removing them does not change the
            // collection while it is being enumerated.
            var addedCompositions = CompositionThumbnails.Where(x => x.Document.Equals(document)).ToList();
            foreach (var item in addedCompositions)
            {
                CompositionThumbnails.Remove(item);
            }
        }

        /// <summary>
        /// Disposes every document, then removes their files from the repository inside finally, so
        /// files are removed even if a Dispose throws. After that it clears the manager, the search
        /// index and the preview.
        /// </summary>
        private void DoClearDocuments()
        {
            var filestoRemove = new List<string>();
            try
            {
                // Iterates over a copy, so the documents collection is not enumerated while
                // disposal runs.
                foreach (var document in Documents.ToList())
                {
                    filestoRemove.Add(document.Path);
                    if (document != null)
                    {
                        document.Dispose();
                    }

                }
            }
            finally
            {
                filestoRemove.ForEach(_fileRepository.Remove);
            }
            _documentManager.Clear();

            ClearSearchIndex();

            ClearPreviewPage();

        }

        /// <summary>
        /// Drops the selected document and image, resets the preview, then refreshes all bindings.
        /// </summary>
        private void ClearSelection()
        {
            SelectedDocument = null;
            SelectedImage = null;

            ClearPreviewPage();
            Refresh();
        }
        /// <summary>
        /// Resets the preview state, setting the page number to 0 and clearing the cached preview
        /// view model.
        /// </summary>
        private void ClearPreviewPage()
        {
            SelectedPage = null;
            ActivePageNumber = 0;
            _lastPreviewImageVm = null;

            PreviewImage = null;
        }

        /// <summary>
        /// Same pending check as ClearDocuments, but applied only to the selected documents.
        /// </summary>
        public void RemoveDocuments()
        {
            if (SelectedDocuments.Any(d => d.State == DocumentState.Pending))
            {
                RadWindow.Alert(new DialogParameters { Header = DisplayName, Content = Resources.CannotClearDocuments, Owner = Owner });
                return;
            }
            {
                // When any hot folder is enabled, the confirmation uses the hot-folder wording
                // instead of the plain removal question.
                bool isHotfolder = false;
                var item = _inputSettings.HotFolders?.Where(x => x.IsEnabled).FirstOrDefault();
                if (item != null)
                    isHotfolder = item.IsEnabled;

                RadWindow.Confirm(new DialogParameters
                {
                    Header = Resources.AreYouSure,
                    Content = isHotfolder ? Resources.HotFolderRemoveQuestion : Resources.RemoveQuestion,
                    Closed = new EventHandler<WindowClosedEventArgs>(
                      delegate (object dialogueSender, WindowClosedEventArgs dialogueArgs)
                      {
                          if (dialogueArgs.DialogResult == true)
                          {
                              DoRemoveDocuments();
                          }
                      }),
                    Owner = Owner,
                    OkButtonContent = Resources.Yes,
                    CancelButtonContent = Resources.No
                });
            }
        }
    }
}
