/*
 * Holds the preview image, template, profile and OCR-language state of the main view and pushes
 * template settings into the shared static engine configuration `_configure`. Assigning a
 * temporary preview restarts a timer, and when it fires the temporary image is turned into the
 * preview and thumbnail bitmaps. Selecting a template stores it in the settings, then rebuilds the
 * mask and highlight filters and the processing features from it. The static `DoProcessing`
 * overloads later run an `ImageProcessor` against that same configuration. The four cleanup
 * toggles act only when composition thumbnails exist, reloading each changed page from disk and
 * re-rendering its thumbnail.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using Caliburn.Micro;
using Braravik.Engine.Standard;
using Braravik.Engine.Standard.Helpers;
using Braravik.Engine.Standard.Models;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Common;
using Directory = System.IO.Directory;
using Path = System.IO.Path;
using ZallaLor.Ui.Common;
using ServiceStack;

namespace ZallaLor.Client.UserControls.ViewModels {
    /// <summary>
    /// Hauptansicht
    /// </summary>
    public partial class DesktopClientMainViewModel {

        /// <summary>
        /// Zum Aactualistieren der Bilddarstellung temporär temp verwenden!
        /// </summary>
        public Bitmap TempPreviewImage {
            // The setter owns the bitmap: the previous one is disposed before being replaced, so
            // callers must not keep using a bitmap after assigning a new one.
            get => _tempPreviewImage;
            set {
                if (_tempPreviewImage == value)
                    return;
                _tempPreviewImage?.Dispose();
                _tempPreviewImage = value;
                NotifyOfPropertyChange(() => TempPreviewImage);
                // Stopping and restarting the timer debounces rapid assignments, so only the last
                // image in a burst reaches PreviewImageChangeTimeoutElapsed.
                _previewImageChangeTimer.Stop();
                _previewImageChangeTimer.Start();
            }
        }

        /// <summary>
        /// Stops the timer first so it fires once per restart, then builds the preview from the
        /// temporary image; the thumbnail step reads PreviewBitmap after the preview step has run.
        /// </summary>
        private void PreviewImageChangeTimeoutElapsed(object sender, EventArgs e) {
            _previewImageChangeTimer.Stop();
            if (TempPreviewImage == null)
                return;
            CreatePreviewBitmap(TempPreviewImage);
            CreateThumbnailBitmap(PreviewBitmap);
        }

        public Bitmap PreviewImage {
            get => _previewImage;
            set {
                if (_previewImage == value)
                    return;
                // Dimensions are read inside a try; if reading fails they stay 0, the error is
                // logged, and the assignment still goes ahead.
                var newHeight = 0;
                var newWidth = 0;

                try {
                    newHeight = value?.Height ?? 0;
                    newWidth = value?.Width ?? 0;
                } catch (Exception ex) {
                    Logger.Error(ex.ProcessException());
                }

                // The outgoing preview bitmap is disposed before the new one is stored, so the
                // property takes ownership of the assigned bitmap.
                PreviewImage?.Dispose();

                _previewImage?.Dispose();

                // Enables the preview only for a non-null image; clearing the preview disables it
                // and records 0×0 dimensions.
                PreviewImageIsEnabled = value != null ? true : false;

                _previewImage = value;
                previewHeight = newHeight;
                previewWidth = newWidth;

                // Once a real preview is set, the temporary preview layer is hidden.
                TempPreview = Visibility.Hidden;

                NotifyOfPropertyChange(() => PreviewImage);
                UpdateSelectedAllThumbnails();
            }
        }

        /// <summary>
        /// Raises no change notification, so bindings do not refresh when this is reassigned.
        /// </summary>
        public ThumbnailViewModelBase PreviewThumbnail {
            get => _previewThumbnail;
            set => _previewThumbnail = value;
        }

        /// <summary>
        /// Notifies on every assignment, even when the angle is unchanged.
        /// </summary>
        public int RotationAngle {
            get => _rotationAngle;
            set {
                _rotationAngle = value;
                NotifyOfPropertyChange(() => RotationAngle);
            }
        }

        /// <summary>
        /// Does nothing without a preview image; otherwise sets the flag and raises the
        /// notification itself.
        /// </summary>
        private void AddAnnotations() {
            if (PreviewImage == null)
                return;
            LoadAnnotations = true;
            NotifyOfPropertyChange(() => LoadAnnotations);
        }

        public QualetoTemplateBase SelectedQualetoTemplate {
            get => _selectedQualetoTemplate;
            set {
                // In the DataConnector or WebConnector working mode an offline template is refused
                // with a message; the previous selection stays and nothing is notified. Null is
                // always accepted.
                if (value != null)
                    if (WorkingMode == QualetoWorkingModeEnum.DataConnector || WorkingMode == QualetoWorkingModeEnum.WebConnector) {
                        if (value.IsOffline) {
                            MessageBox.Show(Language.Instance.Template_is_Offline_according_to_the_Cloud_Server_To_select_it_Go_Online_again);
                            return;
                        }
                    }

                _selectedQualetoTemplate = value;

                // The selection is copied into the template settings, the engine configuration and
                // the written settings, so all three agree after each accepted change.
                _qualetoTemplatesSettings.SelectedTemplate = SelectedQualetoTemplate;

                if (value != null) {
                    _selectedTemplateName = _selectedQualetoTemplate.TemplateName;

                    _configure.NameOfTemplate = value.TemplateName;
                }

                NotifyOfPropertyChange(() => SelectedQualetoTemplate);

                SettingsManager.Instance.WriteSettings.SelectedQualetoTemplate = SelectedQualetoTemplate;

                if (_selectedQualetoTemplate != null) {
                    // A null template leaves NumberOfPages at its last value.
                    NumberOfPages = _selectedQualetoTemplate.NumberOfPages;
                }

                // Masks and features are recomputed after the template is stored because both read
                // SelectedQualetoTemplate; with a null template they leave the previous
                // configuration in place.
                SetRedactionFilters();
                SetImageProcessingFeatures();
                // QuestionsCaption is re-announced because it changes together with the template.
                NotifyOfPropertyChange(() => QuestionsCaption);
            }
        }

        public QualetoProfileBase SelectedQualetoProfile {
            get => _selectedQualetoProfile;
            set {
                // A non-null profile copies its question-group flag and turns its HideDocumentPane
                // flag into Collapsed or Visible; a null profile leaves both as they were.
                _selectedQualetoProfile = value;
                if (_selectedQualetoProfile != null) {
                    HasQuestionGroup = _selectedQualetoProfile.QuestionGroup;
                    HideDocumentPane = _selectedQualetoProfile.HideDocumentPane ? Visibility.Collapsed : Visibility.Visible;
                }

                NotifyOfPropertyChange(() => SelectedQualetoProfile);
            }
        }

        public Visibility HideDocumentPane {
            get => _hideDocumentPane;
            set {
                // While a profile is selected the assigned value is ignored: a profile with
                // HideDocumentPane true always yields Collapsed, false yields Visible; only
                // without a profile is the value stored.
                if (_selectedQualetoProfile != null) {
                    _hideDocumentPane = _selectedQualetoProfile.HideDocumentPane ? Visibility.Collapsed : Visibility.Visible;
                } else {
                    _hideDocumentPane = value;
                }

                NotifyOfPropertyChange(() => HideDocumentPane);
            }
        }

        public ObservableCollection<QualetoTemplateBase> QualetoTemplates {
            get => _qualetoTemplates;
            set {
                _qualetoTemplates = value;
                NotifyOfPropertyChange(() => QualetoTemplates);
            }
        }

        /// <summary>
        /// Does nothing without a template, so the engine keeps its previous masks, colour and
        /// highlights.
        /// </summary>
        private void SetRedactionFilters() {
            if (SelectedQualetoTemplate == null)
                return;

            _configure.WhiteTransparent = 0;

            var allMasks = new ArrayOfString();

            // A template with no mask list contributes an empty array, which still replaces any
            // earlier masks.
            allMasks.AddRange(SelectedQualetoTemplate?.MaskExpressionItems?.Select(mask => mask.Content) ?? Array.Empty<string>());

            _configure.SetMaskedFilter(allMasks.ToArray());

            var tr = SelectedQualetoTemplate.ObfuscationColor.R << 16;
            tr |= SelectedQualetoTemplate.ObfuscationColor.G << 8;
            tr |= SelectedQualetoTemplate.ObfuscationColor.B;

            _configure.SetMaskColor(tr);

            var allHighlights = new ArrayOfString();

            // Highlight expressions are taken the same way as masks, with a missing list becoming
            // an empty filter.
            allHighlights.AddRange(SelectedQualetoTemplate?.HighlightExpressionItems?.Select(highlight => highlight.Content) ?? Array.Empty<string>());

            _configure.SetHighlightFilter(allHighlights.ToArray());
        }

        private void SetImageProcessingFeatures() {
            if (SelectedQualetoTemplate == null)
                return;

            // Exactly one feature, the template's mask mode cast to the enum, is enabled only when
            // masking is on, highlighting is off and the mode is positive; with masking and
            // highlighting both on, the feature list is cleared.
            if (SelectedQualetoTemplate.ObfuscationMaskIsEnabled &&
                !SelectedQualetoTemplate.HighlightsIsEnabled &&
                SelectedQualetoTemplate.ObfuscationMaskMode > 0) {
                _configure.SetImageProcessFeatures(
                    new ImageProcessingFeatures[] { (ImageProcessingFeatures)SelectedQualetoTemplate.ObfuscationMaskMode });
            } else {
                _configure.SetImageProcessFeatures(Array.Empty<ImageProcessingFeatures>());
            }
        }

        public string SelectedOcrLanguage {
            get => _selectedOcrLanguage;
            set {
                // The value is stored before parsing. Enum.Parse throws on null or on a name that
                // is not an enum member, and that failure is logged and shown, yet the property
                // still keeps and announces the value.
                _selectedOcrLanguage = value;

                try {
                    _configure.SetOcrLanguages(new[] { (Braravik.Engine.Standard.Models.OcrLanguage)Enum.Parse(typeof(Braravik.Engine.Standard.Models.OcrLanguage), _selectedOcrLanguage) });
                } catch (Exception ex) {
                    Logger.Error(ex.ProcessException());
                    MessageBox.Show(ex.ProcessException() + Environment.NewLine + Language.Instance.Please_install_the_language_from_the_ProgramData_OCR4_Folder, "Info", MessageBoxButton.OK);
                }

                NotifyOfPropertyChange(() => SelectedOcrLanguage);
            }
        }

        /// <summary>
        /// A static event with this name and argument type lets WPF bindings observe static
        /// properties such as IsReloadLoading; the handlers live in a static delegate field.
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged {
            add => _propertyChangedHandler += value;
            remove => _propertyChangedHandler -= value;
        }

        private static void NotifyStaticPropertyChanged(string propertyName) {
            // The sender is null because the property belongs to no instance.
            _propertyChangedHandler?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }

        public static bool IsReloadLoading {
            get => _isReloadLoading;
            set {
                _isReloadLoading = value;
                NotifyStaticPropertyChanged(nameof(IsReloadLoading));
            }
        }

        /// <summary>
        /// Refills the option list with the name of every OCR language enum member; if the
        /// collection is null the method does nothing.
        /// </summary>
        private void GetLanguages() {
            OcrLanguages?.Clear();

            foreach (var language in Enum.GetValues(typeof(Braravik.Engine.Standard.Models.OcrLanguage))) {
                OcrLanguages?.Add(Enum.GetName(typeof(Braravik.Engine.Standard.Models.OcrLanguage), language));
            }
        }

        public ObservableCollection<string> OcrLanguages => _ocrLanguageOptions;

        /// <summary>
        /// Creates the temporary folder if needed and keeps only the base name: "page1.tif" with
        /// ".png" gives page1.png in that folder. The extension must include its dot, and inputs
        /// sharing a base name map to the same path.
        /// </summary>
        private static string GetTempFileName(string path, string extension) {
            if (!Directory.Exists(ZallaLorPaths.Instance.TempClientFolder)) {
                Directory.CreateDirectory(ZallaLorPaths.Instance.TempClientFolder);
            }
            var newName = Path.GetFileNameWithoutExtension(path);
            return Path.Combine(ZallaLorPaths.Instance.TempClientFolder, newName + extension);
        }

        private static Bitmap DoProcessing(Bitmap image, int imageProcessingFeatures) {
            // With no features or a null image the same instance is returned unprocessed;
            // otherwise a new bitmap is returned, and the caller must handle both cases when
            // disposing.
            if (imageProcessingFeatures == 0 || image == null) {
                return image;
            }

            var previousScale = image.HorizontalResolution;

            // QualetoProfile-ImageProcessing
            var proc = new ImageProcessor(image, false) { Config = _configure };
            Bitmap processed = null;
            // The processor creates the result through the ref argument and uses the shared static
            // configuration set up by the template methods.
            proc.Process(ref processed, (ImageProcessingFeatures)imageProcessingFeatures);

            // The output gets the source's horizontal resolution on both axes, so a 300 dpi scan
            // stays 300×300 dpi.
            processed.SetResolution(previousScale, previousScale);

            proc?.Dispose();
            return processed;
        }

        /// <summary>
        /// Same as the integer overload, but the feature set comes from the thumbnail, which
        /// therefore must not be null.
        /// </summary>
        private static Bitmap DoProcessing(Bitmap image, CompositionThumbnailViewModel thumbnail) {
            if (thumbnail.ImageProcessingFeatures == 0 || image == null)
                return image;

            var previousScale = image.HorizontalResolution;

            var proc = new ImageProcessor(image, false) { Config = _configure };
            Bitmap processed = null;
            proc.Process(ref processed, thumbnail.ImageProcessingFeatures);

            processed.SetResolution(previousScale, previousScale);
            proc?.Dispose();

            return processed;
        }

        private static void UpdateThumbnail(CompositionThumbnailViewModel thumbnail, Bitmap source) {
            var result = 0;
            // Rotation is reduced modulo a full circle; no rotation or a half turn keeps width and
            // height, and any other remainder, such as a quarter turn, passes them swapped.
            result = thumbnail.Rotation % Constants.Rotation.FullCircle;
            if (result == 0 || result == Constants.Rotation.HalfCircle) {
                thumbnail.ThumbnailBitmap = ImageHelper.CreateThumbnail(source, thumbnail.Width, thumbnail.Height);
            } else {
                thumbnail.ThumbnailBitmap = ImageHelper.CreateThumbnail(source, thumbnail.Height, thumbnail.Width);
            }
        }

        #region Binarization

        /// <summary>
        ///  Schwarz-weiß-Konvertierung <para/>
        ///  Convert black and white
        /// </summary>
        public bool IsBinarization {
            get => _isBinarization;
            set {
                // Without composition thumbnails the flag is forced to false, whatever value is
                // assigned.
                var isComposition = CompositionThumbnails?.Count > 0;
                if (isComposition) {
                    _isBinarization = value;
                    foreach (var thumbnail in CompositionThumbnails) {
                        // Only thumbnails whose flag differs are touched; each is set first,
                        // because the thumbnail itself is passed to the filter step.
                        if (thumbnail.IsBinarization == value)
                            continue;
                        thumbnail.IsBinarization = value;
                        if (thumbnail.ImagePath != null) {
                            Bitmap temp = null;
                            // The page is reloaded from its file on each change, so the filters
                            // always start from the unprocessed image instead of stacking on an
                            // earlier result.
                            using (var bmpTemp = ImageIOQualeto.LoadNewImage(thumbnail.ImagePath, false)) {
                                // Bild rotieren und Bildfilter anwenden
                                temp = ImageHelper.ApplyImageProcessingFeatures(bmpTemp, thumbnail);

                                thumbnail.CreateThumbnailBitmap(temp);
                                temp?.Dispose();
                            }
                        }

                        // UpdateThumbnails runs once for every thumbnail that changed, not once
                        // after the loop.
                        UpdateThumbnails();
                    }
                } else {
                    _isBinarization = false;
                }

                NotifyOfPropertyChange(() => IsBinarization);
                // Unlike the other three toggles, binarization also calls UpdateForAl after
                // notifying.
                UpdateForAl();
            }
        }

        #endregion

        #region DeleteBorder

        public bool IsDeleteBorder {
            get => _isDeleteBorder;
            set {
                // Follows the IsBinarization pattern: only with composition thumbnails, otherwise
                // forced false; each thumbnail whose DeleteBorder differs is updated and
                // re-rendered from its file.
                var isComposition = CompositionThumbnails?.Count > 0;
                if (isComposition) {
                    _isDeleteBorder = value;
                    foreach (var thumbnail in CompositionThumbnails) {
                        if (thumbnail.DeleteBorder == value)
                            continue;
                        thumbnail.DeleteBorder = value;
                        if (thumbnail.ImagePath != null) {
                            Bitmap temp = null;
                            using (var bmpTemp = ImageIOQualeto.LoadNewImage(thumbnail.ImagePath, false)) {
                                // Bild rotieren und Bildfilter anwenden
                                temp = ImageHelper.ApplyImageProcessingFeatures(bmpTemp, thumbnail);

                                thumbnail.CreateThumbnailBitmap(temp);
                                temp?.Dispose();
                            }
                        }

                        UpdateThumbnails();
                    }
                } else {
                    _isDeleteBorder = false;
                }

                NotifyOfPropertyChange(() => IsDeleteBorder);
            }
        }

        #endregion

        #region DeleteEmptyPages

        public bool IsDeleteEmptyPages {
            get => _isDeleteEmptyPages;
            set {
                // Same pattern for DeleteBlankPages: the flag is applied per thumbnail and the
                // page is re-filtered from disk, without the UpdateForAl step.
                var isComposition = CompositionThumbnails?.Count > 0;
                if (isComposition) {
                    _isDeleteEmptyPages = value;
                    foreach (var thumbnail in CompositionThumbnails) {
                        if (thumbnail.DeleteBlankPages == value)
                            continue;
                        thumbnail.DeleteBlankPages = value;
                        if (thumbnail.ImagePath != null) {
                            Bitmap temp = null;
                            using (var bmpTemp = ImageIOQualeto.LoadNewImage(thumbnail.ImagePath, false)) {
                                // Bild rotieren und Bildfilter anwenden
                                temp = ImageHelper.ApplyImageProcessingFeatures(bmpTemp, thumbnail);

                                thumbnail.CreateThumbnailBitmap(temp);
                                temp?.Dispose();
                            }
                        }

                        UpdateThumbnails();
                    }
                } else {
                    _isDeleteEmptyPages = false;
                }

                NotifyOfPropertyChange(() => IsDeleteEmptyPages);
            }
        }

        #endregion

        #region DeleteWhiteSpace

        public bool IsDeleteWhiteSpace {
            get => _isDeleteWhiteSpace;
            set {
                // Same pattern for DeleteWhitespace; with no composition thumbnails the toggle
                // stays false.
                var isComposition = CompositionThumbnails?.Count > 0;
                if (isComposition) {
                    _isDeleteWhiteSpace = value;
                    foreach (var thumbnail in CompositionThumbnails) {
                        if (thumbnail.DeleteWhitespace == value)
                            continue;
                        thumbnail.DeleteWhitespace = value;
                        if (thumbnail.ImagePath != null) {
                            Bitmap temp = null;
                            using (var bmpTemp = ImageIOQualeto.LoadNewImage(thumbnail.ImagePath, false)) {
                                // Bild rotieren und Bildfilter anwenden
                                temp = ImageHelper.ApplyImageProcessingFeatures(bmpTemp, thumbnail);

                                thumbnail.CreateThumbnailBitmap(temp);
                                temp?.Dispose();
                            }
                        }

                        UpdateThumbnails();
                    }
                } else {
                    _isDeleteWhiteSpace = false;
                }

                NotifyOfPropertyChange(() => IsDeleteWhiteSpace);
            }
        }

        #endregion
    }
}
