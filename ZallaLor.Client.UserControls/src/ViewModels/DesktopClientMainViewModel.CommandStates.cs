/*
 * Serves a desktop view with its bindable state: crop and toolbox state, signature, initials and
 * stamp images, composition toolbar enablement, thumbnail sizing, command instances and localized
 * captions. The Can* getters recompute their answer on every read from the connection state and
 * the `_compositionThumbnails` collection, and nothing in this part raises change notifications
 * for most of them. Only the `SelectionBoxVisibility` setter pushes a refresh of `CanCrop`, and it
 * also triggers `RefreshSelectionBox`. The two message handlers update shared fields and layout.
 * Every caption property reads `Resources` afresh on each access instead of caching.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.Properties;

namespace ZallaLor.Client.UserControls.ViewModels
{
    public partial class DesktopClientMainViewModel
    {
        /// <summary>
        /// Every assignment raises notifications, even when the value is unchanged. `CanCrop` is
        /// announced before `SelectionBoxVisibility` itself because the crop check depends on this
        /// value. `RefreshSelectionBox` runs last, so it sees the new value already stored in the
        /// field.
        /// </summary>
        public Visibility SelectionBoxVisibility {
            get { return _selectionBoxVisibility; }
            set { _selectionBoxVisibility = value; NotifyOfPropertyChange(() => CanCrop); NotifyOfPropertyChange(() => SelectionBoxVisibility); RefreshSelectionBox(); }
        }

        /// <summary>
        /// Copies the selection rectangle's corners into shared fields exactly as received. Start
        /// and end are not reordered or validated, and no property-change event is raised, so bound
        /// views are not told of the new coordinates here.
        /// </summary>
        public void Handle(ImageSelected message)
        {
            _startX = message.StartX;
            _startY = message.StartY;
            _endX = message.EndX;
            _endY = message.EndY;
        }

        /// <summary>
        /// Does nothing until `_dock` exists. A message arriving before then is dropped rather than
        /// queued.
        /// </summary>
        public void Handle(NavigateToSettingsEvent message)
        {
            if (_dock == null)
            {
                return;
            }

            // `GetCurrentProfile` may yield null, in which case `LoadDefaultLayout` receives null
            // as the pivot page rather than being skipped.
            QualetoProfileBase profile = GetCurrentProfile();
            LoadDefaultLayout(profile?.CurrentPivotPage);
        }

        /// <summary>
        /// Like the other composition getters below, this is false while disconnected or before the
        /// thumbnail collection exists. Here it becomes true only if at least one thumbnail carries
        /// the Deleted state, so an empty collection gives false.
        /// </summary>
        public bool CanUndoDeletePages
        {
            get
            {
                if (!IsConnected || _compositionThumbnails == null)
                {
                    return false;
                }

                return _compositionThumbnails.Any(c => c.State == ThumbnailState.Deleted);
            }
        }

        /// <summary>
        /// True for any non-empty composition while connected. Its rule is identical to
        /// `CanSaveComposition` and `CanDeleteBlankPages`, so all three toggle together.
        /// </summary>
        public bool CanClearComposition
        {
            get
            {
                if (!IsConnected || _compositionThumbnails == null)
                {
                    return false;
                }

                return _compositionThumbnails.Any();
            }
        }

        /// <summary>
        /// Needs both a visible selection box and the Select toolbox. Only the
        /// `SelectionBoxVisibility` setter announces a change to this value; the `ActiveToolbox`
        /// setter does not.
        /// </summary>
        public bool CanCrop
        {
            get
            {
                if (SelectionBoxVisibility == Visibility.Visible)
                {
                    return ActiveToolbox == ToolboxType.Select;
                }

                return false;
            }
        }

        /// <summary>
        /// Same test as `CanClearComposition`: connected, collection present and non-empty. It does
        /// not look at selection or page state.
        /// </summary>
        public bool CanSaveComposition
        {
            get
            {
                if (!IsConnected || _compositionThumbnails == null)
                {
                    return false;
                }

                return _compositionThumbnails.Any();
            }
        }

        /// <summary>
        /// Requires at least one selected thumbnail, so a connected, populated composition with
        /// nothing selected still gives false.
        /// </summary>
        public bool CanDeletePages
        {
            get
            {
                if (!IsConnected || _compositionThumbnails == null)
                {
                    return false;
                }

                return _compositionThumbnails.Any(c => c.IsSelected);
            }
        }

        /// <summary>
        /// Enabled whenever the composition has any thumbnail. It does not check whether any page
        /// is actually blank.
        /// </summary>
        public bool CanDeleteBlankPages
        {
            get
            {
                if (!IsConnected || _compositionThumbnails == null)
                {
                    return false;
                }

                return _compositionThumbnails.Any();
            }
        }

        /// <summary>
        /// `Count(...) &gt;= 1` gives the same result as `Any` over `CanChangeZoom`. It is true
        /// when at least one thumbnail reports `CanChangeZoom`, and selection plays no part.
        /// </summary>
        public bool CanInsertBlankPage
        {
            get
            {
                if (!IsConnected || _compositionThumbnails == null)
                {
                    return false;
                }

                return _compositionThumbnails.Count(c => c.CanChangeZoom) >= 1;
            }
        }

        /// <summary>
        /// A thumbnail must be both selected and report `CanRotateCcw`. For example, two selected
        /// thumbnails that both refuse counter-clockwise rotation give false, even if one of them
        /// could rotate clockwise.
        /// </summary>
        public bool CanRotatePagesCcw
        {
            get
            {
                if (!IsConnected || _compositionThumbnails == null)
                {
                    return false;
                }

                return _compositionThumbnails.Any(c => c.IsSelected && c.CanRotateCcw);
            }
        }

        /// <summary>
        /// Mirrors `CanRotatePagesCcw` but tests `CanRotateCw`, so the two rotate buttons can be
        /// enabled independently for the same selection.
        /// </summary>
        public bool CanRotatePagesCw
        {
            get
            {
                if (!IsConnected || _compositionThumbnails == null)
                {
                    return false;
                }

                return _compositionThumbnails.Any(c => c.IsSelected && c.CanRotateCw);
            }
        }

        /// <summary>
        /// Needs at least one thumbnail that is selected and reports `CanFlip`. Unselected
        /// flippable thumbnails do not enable it.
        /// </summary>
        public bool CanFlipPages
        {
            get
            {
                if (!IsConnected || _compositionThumbnails == null)
                {
                    return false;
                }

                return _compositionThumbnails.Any(c => c.IsSelected && c.CanFlip);
            }
        }

        /// <summary>
        /// Two paths decide the result. With exactly one thumbnail reporting `CanChangeZoom`, only
        /// that thumbnail is judged. With zero, or two or more, the result falls back to whether
        /// anything is selected.
        /// </summary>
        public bool CanInsertSplitterPage
        {
            get
            {
                if (!IsConnected || _compositionThumbnails == null)
                {
                    return false;
                }

                // `Single` cannot throw here because the count check has just proved there is
                // exactly one match.
                if (_compositionThumbnails.Count(c => c.CanChangeZoom) == 1)
                {
                    CompositionThumbnailViewModel selected = _compositionThumbnails.Single(c => c.CanChangeZoom);
                    // A lone zoomable thumbnail with one page gives false. With three pages it
                    // gives true unless its state is Edited.
                    if (selected.NumberOfPages == 1)
                    {
                        return false;
                    }

                    return selected.State != ThumbnailState.Edited;
                }

                // Reached when zero, or more than one, thumbnail reports `CanChangeZoom`; any
                // selection then enables the command.
                return _compositionThumbnails.Count(c => c.IsSelected) >= 1;
            }
        }

        /// <summary>
        /// Derived from `PageCount` on each read, so it changes for a bound view only when a change
        /// to it is announced.
        /// </summary>
        public bool PageVisible
        {
            get { return PageCount > 0; }
        }

        /// <summary>
        /// Grows linearly with the column slider: `GetInt(47)` times `NumberColumnsSliderValue`,
        /// plus the constant terms `GetInt(54)` and `GetInt(55)`. For example, moving the slider
        /// from 2 to 3 adds exactly one more `GetInt(47)`.
        /// </summary>
        public int ThumbnailHeight
        {
            get { return EmbeddedData.GetInt(47) * NumberColumnsSliderValue + EmbeddedData.GetInt(54) + EmbeddedData.GetInt(55);}
        }

        /// <summary>
        /// When the collection exists and any thumbnail reports `CanChangeZoom`, the width equals
        /// `ThumbnailHeight`. Otherwise the slider term is scaled by `GetInt(56)/GetInt(57)` before
        /// the same constants are added. In that case the multiplications happen first and the
        /// integer division truncates once at the end, so the scaled term is rounded down to a
        /// whole number.
        /// </summary>
        public int ThumbnailWidth
        {
            get { return _compositionThumbnails != null && _compositionThumbnails.Any(c => c.CanChangeZoom) ? EmbeddedData.GetInt(47) * NumberColumnsSliderValue + EmbeddedData.GetInt(54) + EmbeddedData.GetInt(55) : EmbeddedData.GetInt(47) * NumberColumnsSliderValue * EmbeddedData.GetInt(56) / EmbeddedData.GetInt(57) + EmbeddedData.GetInt(54) + EmbeddedData.GetInt(55);}
        }

        /// <summary>
        /// Setting the toolbox notifies only `ActiveToolbox`. Views that depend on it through other
        /// getters, such as `CanCrop`, are not refreshed by this setter.
        /// </summary>
        public ToolboxType ActiveToolbox
        {
            get { return _activeToolbox; }
            set { _activeToolbox = value; NotifyOfPropertyChange(() => ActiveToolbox); }
        }

        public bool SignatureTextVisibility
        {
            get { return _signatureTextVisibility; }
            set { _signatureTextVisibility = value; NotifyOfPropertyChange(() => SignatureTextVisibility);}
        }

        /// <summary>
        /// The setter stores and notifies only when a different image instance is assigned.
        /// `BitmapImage` is compared by reference, so assigning the same instance again raises
        /// nothing, unlike the plain bool and string setters here.
        /// </summary>
        public BitmapImage SignatureImage
        {
            get
            {
                return _signatureImage;
            }
            set
            {
                if (_signatureImage == value)
                {
                    return;
                }

                _signatureImage = value;

                NotifyOfPropertyChange(() => SignatureImage);
            }
        }

        /// <summary>
        /// Same pattern as `SignatureTextVisibility`: the value is stored and change is announced
        /// on every assignment, even an unchanged one.
        /// </summary>
        public bool InitialsTextVisibility
        {
            get { return _initialsTextVisibility; }
            set { _initialsTextVisibility = value; NotifyOfPropertyChange(() => InitialsTextVisibility); }
        }

        public bool StampTextVisibility
        {
            get { return _stampTextVisibility; }
            set { _stampTextVisibility = value; NotifyOfPropertyChange(() => StampTextVisibility); }
        }

        /// <summary>
        /// Holds a string for the signature add/remove image and announces each assignment. The
        /// initials and stamp counterparts below follow the same pattern.
        /// </summary>
        public string SignatureAddRemoveImage
        {
            get { return _signatureAddRemoveImage; }
            set { _signatureAddRemoveImage = value; NotifyOfPropertyChange(() => SignatureAddRemoveImage); }
        }

        /// <summary>
        /// Uses the same reference-equality guard as `SignatureImage`, so an unchanged instance
        /// produces no notification.
        /// </summary>
        public BitmapImage InitialsImage
        {
            get
            {
                return _initialsImage;
            }
            set
            {
                if (_initialsImage == value)
                {
                    return;
                }

                _initialsImage = value;

                NotifyOfPropertyChange(() => InitialsImage);
            }
        }

        public string InitialsAddRemoveImage
        {
            get { return _initialsAddRemoveImage; }
            set { _initialsAddRemoveImage = value; NotifyOfPropertyChange(() => InitialsAddRemoveImage); }
        }

        /// <summary>
        /// Uses the same reference-equality guard as `SignatureImage` and `InitialsImage`.
        /// </summary>
        public BitmapImage StampImage
        {
            get
            {
                return _stampImage;
            }
            set
            {
                if (_stampImage == value)
                {
                    return;
                }

                _stampImage = value;

                NotifyOfPropertyChange(() => StampImage);
            }
        }

        public string StampAddRemoveImage
        {
            get { return _stampAddRemoveImage; }
            set { _stampAddRemoveImage = value; NotifyOfPropertyChange(() => StampAddRemoveImage); }
        }

        /// <summary>
        /// Together with `IsShowCompositionImgProcessing`, this toggles composition-area panels.
        /// Both notify on every assignment.
        /// </summary>
        public bool IsShowCompositionToolbox
        {
            get { return _isShowCompositionToolbox; }
            set { _isShowCompositionToolbox = value; NotifyOfPropertyChange(() => IsShowCompositionToolbox); }
        }

        public bool IsShowCompositionImgProcessing
        {
            get { return _isShowCompositionImgProcessing; }
            set { _isShowCompositionImgProcessing = value; NotifyOfPropertyChange(() => IsShowCompositionImgProcessing); }
        }

        // The public command properties only expose the matching private fields. A view
        // binding sees whichever instance those members hold at the moment it reads the property.
        public ICommand CropCommand
        {
            get { return _cropCommand; }
        }

        public ICommand KeyUpCommand
        {
            get { return _keyUpCommand; }
        }

        public ICommand RemoveDocumentsCommand
        {
            get { return _removeDocumentsCommand; }
        }

        public ICommand ClearDocumentsCommand
        {
            get { return _clearDocumentsCommand; }
        }

        public ICommand DroppedCommand
        {
            get { return _droppedCommand; }
        }

        public ICommand CompositionDroppedCommand
        {
            get { return _compositionDroppedCommand; }
        }

        public ICommand UndoDeletePagesCommand
        {
            get { return _undoDeletePagesCommand; }
        }

        public ICommand DeletePagesCommand
        {
            get { return _deletePagesCommand; }
        }

        public ICommand ClearCompositionCommand
        {
            get { return _clearCompositionCommand; }
        }

        public ICommand InsertSplitterPageCommand
        {
            get { return _insertSplitterPageCommand; }
        }

        public ICommand InsertBlankPageCommand
        {
            get { return _insertBlankPageCommand; }
        }

        public ICommand LayoutSavingCommand
        {
            get { return _layoutSavingCommand; }
        }

        public ICommand RotateCwCommand 
        {
            get { return _rotateCwCommand; }
        }

        public ICommand RotateCcwCommand
        {
            get { return _rotateCcwCommand; }
        }

        public ICommand FlipCommand
        {
            get { return _flipCommand; }
        }

        /// <summary>
        /// Forwards `SaveSearchablePdfCommand`, a member rather than a private field. The name a
        /// view binds to therefore differs from the member that actually holds the command.
        /// </summary>
        public ICommand SaveAsSearchablePdfCommand
        {
            get { return SaveSearchablePdfCommand; }
        }

        public ICommand SaveAsPdfCommand
        {
            get { return _saveAsPdfCommand; }
        }

        public ICommand SaveAsDocxCommand
        {
            get { return _saveAsDocxCommand; }
        }

        public ICommand SaveAsXlsxCommand
        {
            get { return _saveAsXlsxCommand; }
        }

        /// <summary>
        /// The four composition save commands forward members named `Save*CompositionCommand`,
        /// paired with the document save commands above by output format.
        /// </summary>
        public ICommand SaveCompositionAsSearchablePdfCommand
        {
            get { return SaveSearchablePdfCompositionCommand; }
        }

        public ICommand SaveCompositionAsPdfCommand
        {
            get { return SavePdfCompositionCommand; }
        }

        public ICommand SaveCompositionAsDocxCommand
        {
            get { return SaveDocxCompositionCommand; }
        }

        public ICommand SaveCompositionAsXlsxCommand
        {
            get { return SaveXlsxCompositionCommand; }
        }

        public ICommand SelectionToolboxCommand
        {
            get { return _selectionToolboxCommand; }
        }

        public ICommand MaskToolboxCommand
        {
            get { return _maskToolboxCommand; }
        }

        public ICommand HighlightToolboxCommand
        {
            get { return _highlightToolboxCommand; }
        }

        public ICommand AnnotationToolboxCommand
        {
            get { return _annotationToolboxCommand; }
        }

        public ICommand StampToolboxCommand
        {
            get { return _stampToolboxCommand; }
        }

        public ICommand SignatureToolboxCommand
        {
            get { return _signatureToolboxCommand; }
        }

        public ICommand InitialsToolboxCommand
        {
            get { return _initialsToolboxCommand; }
        }

        /// <summary>
        /// These add/remove bindings return the Capture* commands. The view's add/remove buttons
        /// therefore run whatever those capture commands do.
        /// </summary>
        public ICommand AddRemoveSignaturesCommand
        {
            get { return CaptureSignatureCommand; }
        }

        public ICommand AddRemoveInitialsCommand
        {
            get { return CaptureInitialsCommand; }
        }

        public ICommand AddRemoveStampCommand
        {
            get { return CaptureStampCommand; }
        }

        public ICommand ResetToolboxCommand
        {
            get { return _resetToolboxCommand; }
        }

        public ICommand OpenCompareViewCommand
        {
            get { return _openCompareViewCommand; }
        }

        #region Multi Language Support

        /// <summary>
        /// Picks the caption by license: no `LicenseInfo` gives the questions caption, IsApi gives
        /// the API caption, and IsLight gives the questions caption again. Any other license gives
        /// the documents caption. Because `??` binds tighter than `?:`, the empty-string fallback
        /// covers only that last branch.
        /// </summary>
        public string QuestionsCaption => LicenseInfo == null ? Resources.DESKTOPCLIENTMAINVIEWMODEL_QUESTIONS_CAPTION : LicenseInfo.IsApi ? Resources.DESKTOPCLIENTMAINVIEWMODEL_API_CAPTION : LicenseInfo.IsLight ? Resources.DESKTOPCLIENTMAINVIEWMODEL_QUESTIONS_CAPTION : Resources.DESKTOPCLIENTMAINVIEWMODEL_DOCUMENTS_CAPTION ?? "";

        /// <summary>
        /// Each caption below is an expression-bodied read of `Resources`, so a value is looked up
        /// on every access and nothing is stored in the view model.
        /// </summary>
        public string DocumentsCaption => Resources.MainWindowView_ExplrTabHeader_Caption;

        public string ThumbnailsCaption => Resources.APTGNDSCNLCLINT_THMNLS;

        public string CompositionCaption => Resources.APTGNDSCNLCLINT_RCYTE;

        public string PageCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_PAGE_CAPTION;

        public string LoadingDocumentCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_LOADING_DOCUMENT_CAPTION;

        public string ResetZoomTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_RESET_ZOOM_TOOLTIP;

        public string SaveDocumentMessage => Resources.DESKTOPCLIENTMAINVIEWMODEL_SAVE_DOCUMENT_MESSAGE;

        public string Yes => Resources.DESKTOPCLIENTMAINVIEWMODEL_YES_BUTTON_CAPTION;

        public string No => Resources.DESKTOPCLIENTMAINVIEWMODEL_NO_BUTTON_CAPTION;

        public string Overwrite => Resources.DESKTOPCLIENTMAINVIEWMODEL_OVERWRITE_CAPTION;

        public string Merge => Resources.DESKTOPCLIENTMAINVIEWMODEL_MERGE_CAPTION;

        public string CropTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_CROP_TOOLTIP;

        #endregion

        #region Thumbnail and Composition Toolbar Multi Language Support

        /// <summary>
        /// Captions and tooltips for the thumbnail and composition toolbars, one resource per
        /// property, read on each access.
        /// </summary>
        public string ClearDocumentsCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_CLEAR_DOCUMENTS_CAPTION;

        public string ReloadHotfoldersCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_RELOAD_HOTFOLDERS_CAPTION;

        public string SaveAs => Resources.DESKTOPCLIENTMAINVIEWMODEL_SAVE_AS_CAPTION;

        public string SaveAsTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_SAVE_AS_TOOLTIP;

        public string ClearDocumentsTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_CLEAR_DOCUMENTS_TOOLTIP;

        public string ReloadHotFoldersTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_RELOAD_HOT_FOLDERS_TOOLTIP;

        public string SavePdfTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_SAVE_PDF_TOOLTIP;

        public string SaveCompositionCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_SAVE_COMPOSITION_CAPTION;

        public string SaveCompositionTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_SAVE_COMPOSITION_TOOLTIP;

        /// <summary>
        /// Reads the same resource as `ClearDocumentsCaption`, so both buttons show identical
        /// caption text.
        /// </summary>
        public string ClearCompositionCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_CLEAR_DOCUMENTS_CAPTION;

        public string CropCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_CROP_CAPTION;

        public string ClearCompositionTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_CLEAR_COMPOSITION_TOOLTIP;

        public string RemoveDocumentCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_REMOVE_DOCUMENT_CAPTION;

        public string TooltipRemoveDocument => Resources.DESKTOPCLIENTMAINVIEWMODEL_REMOVE_DOCUMENT_TOOLTIP;

        public string UndoCaption => Resources.CMMON_UNDO;

        public string UndoDeletePagesTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_UNDO_DELETE_PAGES_TOOLTIP;

        public string DeletePagesCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_DELETE_PAGES_CAPTION;

        /// <summary>
        /// Takes its text from a resource whose key differs in style from its neighbours, so its
        /// wording is not kept in step with `DeletePagesCaption`.
        /// </summary>
        public string DeletePagesTooltip => Resources.THMBNLCNTRLVLDN_PGS_TOOLTIP;

        public string DeleteBlankPagesCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_DELETE_BLANK_PAGES_CAPTION;

        public string DeleteBlankPagesTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_DELETE_BLANK_PAGES_TOOLTIP;

        public string InsertBlankPageCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_INSERT_BLANK_PAGE_CAPTION;

        public string InsertBlankPageTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_INSERT_BLANK_PAGE_TOOLTIP;

        public string InsertSplitterPageCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_INSERT_SPLITTER_PAGE_CAPTION;

        public string InsertSplitterPageTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_INSERT_SPLITTER_PAGE_TOOLTIP;

        public string RotatePageCwCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_ROTATE_PAGE_CW_CAPTION;

        public string RotatePageCwTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_ROTATE_PAGE_CW_TOOLTIP;

        public string RotatePageCcwCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_ROTATE_PAGE_CCW_CAPTION;

        public string RotatePageCcwTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_ROTATE_PAGE_CCW_TOOLTIP;

        public string FlipPageCaption => Resources.DESKTOPCLIENTMAINVIEWMODEL_FLIP_PAGE_CAPTION;

        public string FlipPageTooltip => Resources.DESKTOPCLIENTMAINVIEWMODEL_FLIP_PAGE_TOOLTIP;

        /// <summary>
        /// The four size labels are plain strings. How they map to `NumberColumnsSliderValue` is
        /// not decided in this part.
        /// </summary>
        public string SmallThumbnails => Resources.DESKTOPCLIENTMAINVIEWMODEL_SMALL_THUMBNAILS;

        public string MediumThumbnails => Resources.DESKTOPCLIENTMAINVIEWMODEL_MEDIUM_THUMBNAILS;

        public string LargeThumbnails => Resources.DESKTOPCLIENTMAINVIEWMODEL_LARGE_THUMBNAILS;

        public string XLargeThumbnails => Resources.DESKTOPCLIENTMAINVIEWMODEL_XLARGE_THUMBNAILS;

        #endregion

        #region Quick Access Toolbox Multi Language Support

        /// <summary>
        /// Most quick-access captions are static and so need no instance. `DotRemovalCaption`,
        /// `LineRemovalCaption` and the captions from `QualetoTemplatesCaption` onward are instance
        /// members, so binding code must reach those two groups differently.
        /// </summary>
        public static string BinarizationCaption => Resources.IMGPRCSSNGMNGR_BINARIZATION;
        public static string DeleteBorderCaption => Resources.IMGPRCSSNGMNGR_DELETE_BORDER;

        public static string DeleteEmptyPagesCaption => Resources.IMGPRCSSNGMNGR_DEL_EMPTY_PAGE;

        public static string DeleteWhiteSpaceCaption => Resources.IMGPRCSSNGMNGR_DEL_WHITESPACE;

        public static string OrientationCaption => Resources.IMGPRCSSNGMNGR_ORIENTATION;

        public static string DeskewCaption => Resources.IMGPRCSSNGMNGR_DESKEW;
        public static string DenoiseCaption => Resources.IMGPRCSSNGMNGR_DENOISE;

        public static string SmoothingCaption => Resources.IMGPRCSSNGMNGR_DENOISE_SMOOTHING;
        public string DotRemovalCaption => Resources.IMGPRCSSNGMNGR_DENOISE_DOT_REMOVAL;

        public static string PunchHoleRemovalCaption => Resources.IMGPRCSSNGMNGR_PUNCH_HOLE_REMOVAL;
        public static string InvertTextCaption => Resources.IMGPRCSSNGMNGR_INVERT_TEXT;

        public string LineRemovalCaption => Resources.IMGPRCSSNGMNGR_LINE_REMOVAL;

        /// <summary>
        /// Document save captions append a literal shortcut hint with a CTRL modifier to the
        /// localized text. Only the text before the hint is translated.
        /// </summary>
        public static string SaveSearchablePdfCaption => Resources.QCKACCSSTLBR_SAVESEARCHABLEPDF + "  |CTRL+F";

        public static string SavePdfCaption => Resources.QCKACCSSTLBR_SAVEPDF + "  |CTRL+P";

        public static string SaveDocxCaption => Resources.QCKACCSSTLBR_SAVE_DOCX + "  |CTRL+Q";

        public static string SaveXlsxCaption => Resources.QCKACCSSTLBR_SAVE_XLSX + "  |CTRL+N";

        /// <summary>
        /// Composition save captions reuse the same resources as the document ones but append an
        /// ALT hint instead of CTRL. For example, the searchable PDF entry reads the shared
        /// resource followed by "  |ALT+F".
        /// </summary>
        public static string SaveCompositionSearchablePdfCaption => Resources.QCKACCSSTLBR_SAVESEARCHABLEPDF + "  |ALT+F";
        
        public static string SaveCompositionPdfCaption => Resources.QCKACCSSTLBR_SAVEPDF + "  |ALT+P";

        public static string SaveCompositionDocxCaption => Resources.QCKACCSSTLBR_SAVE_DOCX + "  |ALT+Q";
        
        public static string SaveCompositionXlsxCaption => Resources.QCKACCSSTLBR_SAVE_XLSX + "  |ALT+N";

        public string QualetoTemplatesCaption => Resources.QCKACCSSTLBR_QUALETO_TEMPLATES;

        public string TemplatesCaption => Resources.THMBNLCNTRLVLDN_TMPLTS;

        public string OcrLanguage => Resources.ATA_REPLACE_LANGUAGE;

        /// <summary>
        /// The tooltip appends a fixed CTRL+D hint. `DeleteToolboxItems` uses a different resource
        /// without any hint.
        /// </summary>
        public string DeleteTooltip => Resources.DLT + "  |CTRL+D";

        public string DeleteToolboxItems => Resources.GLBLSTNGSVLDTR_DELETE;

        #endregion

        #region Quick Access Toolbox Toggle Buttons

        /// <summary>
        /// Each toolbox has a tool caption and a toggle-button caption read from separate
        /// resources, so the two texts for one tool can differ.
        /// </summary>
        public string SelectionToolCaption => Resources.QCKACCSSTLBR_SELECTION_TNDLBR_CAPTION;

        public string SelectCaption => Resources.QCKACCSSTLBR_TCH_TOGGLE_BTTN_CONTENT;

        public string MaskToolCaption => Resources.QCKACCSSTLBR_MASK_TNDLBR_CAPTION;

        public string MaskCaption => Resources.QCKACCSSTLBR_REDACTION_TOGGLE_BTTN_CONTENT;

        public string HighlightToolCaption => Resources.QCKACCSSTLBR_HIGHLIGHT_TNDLBR_CAPTION;

        public string HighlightCaption => Resources.QCKACCSSTLBR_HIGHLIGHT;

        public string AnnotationToolCaption => Resources.QCKACCSSTLBR_ANNOTATION_TNDLBR_CAPTION;

        public string AnnotationCaption => Resources.QCKACCSSTLBR_ANNOTATION_TGGLE_BTTN_CONTENT;

        /// <summary>
        /// The signature group provides captions for the tool, its tip, the three add actions and
        /// the signature and initials labels. Each one maps to one resource and is read on every
        /// access.
        /// </summary>
        public string SignatureToolCaption => Resources.QCKACCSSTLBR_SIGNATURE;

        public string SignatureTipCaption => Resources.QCKACCSSTLBR_OPEN_SIGN_INTITIALS_POPUP_TIP;

        public string AddSignatureCaption => Resources.QCKACCSSTLBR_ADD_SIGN;

        public string AddInitialsCaption => Resources.QCKACCSSTLBR_ADD_INITS;

        public string AddStampCaption => Resources.QCKACCSSTLBR_ADD_STAMP;

        public string SignatureCaption => Resources.QCKACCSSTLBR_SIGN;

        public string InitialsCaption => Resources.QCKACCSSTLBR_INIT;

        #endregion
    }
}
