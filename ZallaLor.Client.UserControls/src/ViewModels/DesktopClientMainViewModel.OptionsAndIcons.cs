/*
 * Keeps a set of image-cleanup toggles (orientation, deskew, denoise, smoothing, punch-hole,
 * invert-text, dot and line removal) in step with every composition thumbnail. Each setter copies
 * the new value onto each thumbnail whose own flag differs. It then rebuilds that thumbnail's
 * ModifiedBitmap: FullImageBitmap is rotated and flipped by the thumbnail's Rotation and FlipX,
 * and the result goes, with the thumbnail, through ProcessFlags. With no thumbnails loaded, a
 * toggle is forced back to false. Toolbar icon paths are chosen from Can* properties, and two
 * helpers raise the change notifications that keep bound enable states and icons current.
 */
using Caliburn.Micro;
using ZallaLor.Client.Common;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using System.Drawing;

namespace ZallaLor.Client.UserControls.ViewModels;

public partial class DesktopClientMainViewModel
{
    /// <summary>
    /// Unlike the other toggles, a thumbnail whose orientation changes also has its Rotation reset
    /// to 0 and UpdateCompositionDocument(1) called. The reset happens before RotateFlipImage, so
    /// the rebuilt bitmap is only flipped by FlipX and not rotated. UpdateCompositionDocument runs
    /// once per changed thumbnail, so three changed thumbnails mean three calls.
    /// </summary>
    public bool IsOrientation
    {
        get => _isOrientation;
        set
        {
            // A null collection makes Count null, and null > 0 is false, so a null list and an
            // empty list both take the else branch.
            if (CompositionThumbnails?.Count > 0)
            {
                _isOrientation = value;
                // Only thumbnails whose flag differs from the new value are touched. Setting a
                // toggle to its current value does no bitmap work, but it still raises the
                // notifications at the end.
                foreach (CompositionThumbnailViewModel thumbnailViewModel in CompositionThumbnails)
                {
                    if (thumbnailViewModel.Orientation != value)
                    {
                        thumbnailViewModel.Orientation = value;
                        thumbnailViewModel.Rotation = 0;
                        UpdateCompositionDocument(1);

                        // Thumbnails without a full image keep their flag change but get no new
                        // ModifiedBitmap.
                        if (thumbnailViewModel.FullImageBitmap != null)
                        {
                            using Bitmap orgBitmap = thumbnailViewModel.FullImageBitmap.RotateFlipImage(
                                thumbnailViewModel.Rotation,
                                thumbnailViewModel.FlipX);
                            // orgBitmap is declared with using, so the rotated and flipped copy is
                            // disposed when this if-block ends, after ProcessFlags has read it.
                            Bitmap? img = ProcessFlags(orgBitmap, thumbnailViewModel);
                            thumbnailViewModel.ModifiedBitmap = img;
                            img?.Dispose();
                        }

                        // With no argument, Caliburn's NotifyOfPropertyChange takes the caller's
                        // member name, here IsOrientation. It is raised once per changed thumbnail
                        // and again after the loop.
                        NotifyOfPropertyChange();
                    }
                }
            }
            else
            {
                // Without thumbnails the toggle cannot turn on. The getter then returns false, and
                // the notification below lets a bound check box revert.
                _isOrientation = false;
            }

            NotifyOfPropertyChange(() => IsOrientation);
            // Each toggle can change what the composition commands allow, so all their Can* states
            // are re-read.
            NotifyCanComposition();
        }
    }

    /// <summary>
    /// Same pattern as IsOrientation, but Rotation is kept, so the rebuilt bitmap keeps the
    /// thumbnail's current rotation and flip.
    /// </summary>
    public bool IsDeskew
    {
        get => _isDeskew;
        set
        {
            if (CompositionThumbnails?.Count > 0)
            {
                _isDeskew = value;
                foreach (CompositionThumbnailViewModel thumbnailViewModel in CompositionThumbnails)
                {
                    if (thumbnailViewModel.Deskew != value)
                    {
                        // The flag is set before the bitmap is rebuilt, so ProcessFlags sees the
                        // new deskew value on this thumbnail.
                        thumbnailViewModel.Deskew = value;

                        if (thumbnailViewModel.FullImageBitmap != null)
                        {
                            using Bitmap orgBitmap = thumbnailViewModel.FullImageBitmap.RotateFlipImage(
                                thumbnailViewModel.Rotation,
                                thumbnailViewModel.FlipX);
                            Bitmap? img = ProcessFlags(orgBitmap, thumbnailViewModel);
                            thumbnailViewModel.ModifiedBitmap = img;
                            img?.Dispose();
                        }

                        NotifyOfPropertyChange();
                    }
                }
            }
            else
            {
                _isDeskew = false;
            }

            NotifyOfPropertyChange(() => IsDeskew);
            NotifyCanComposition();
        }
    }

    /// <summary>
    /// Follows the IsDeskew pattern for the denoise flag: the flag is set first, then the bitmap is
    /// rebuilt from the rotated full image.
    /// </summary>
    public bool IsDenoise
    {
        get => _isDenoise;
        set
        {
            if (CompositionThumbnails?.Count > 0)
            {
                _isDenoise = value;
                foreach (CompositionThumbnailViewModel thumbnailViewModel in CompositionThumbnails)
                {
                    if (thumbnailViewModel.Denoise != value)
                    {
                        thumbnailViewModel.Denoise = value;
                        if (thumbnailViewModel.FullImageBitmap != null)
                        {
                            using Bitmap orgBitmap = thumbnailViewModel.FullImageBitmap.RotateFlipImage(
                                thumbnailViewModel.Rotation,
                                thumbnailViewModel.FlipX);
                            Bitmap? img = ProcessFlags(orgBitmap, thumbnailViewModel);
                            thumbnailViewModel.ModifiedBitmap = img;
                            img?.Dispose();
                        }

                        NotifyOfPropertyChange();
                    }
                }
            }
            else
            {
                _isDenoise = false;
            }

            NotifyOfPropertyChange(() => IsDenoise);
            NotifyCanComposition();
        }
    }

    /// <summary>
    /// Follows the IsDeskew pattern for the smoothing flag.
    /// </summary>
    public bool IsSmoothing
    {
        get => _isSmoothing;
        set
        {
            if (CompositionThumbnails?.Count > 0)
            {
                _isSmoothing = value;
                foreach (CompositionThumbnailViewModel thumbnailViewModel in CompositionThumbnails)
                {
                    if (thumbnailViewModel.Smoothing != value)
                    {
                        thumbnailViewModel.Smoothing = value;
                        if (thumbnailViewModel.FullImageBitmap != null)
                        {
                            using Bitmap orgBitmap = thumbnailViewModel.FullImageBitmap.RotateFlipImage(
                                thumbnailViewModel.Rotation,
                                thumbnailViewModel.FlipX);
                            Bitmap? img = ProcessFlags(orgBitmap, thumbnailViewModel);
                            thumbnailViewModel.ModifiedBitmap = img;
                            img?.Dispose();
                        }

                        NotifyOfPropertyChange();
                    }
                }
            }
            else
            {
                _isSmoothing = false;
            }

            NotifyOfPropertyChange(() => IsSmoothing);
            NotifyCanComposition();
        }
    }

    /// <summary>
    /// Follows the IsDeskew pattern for the punch-hole flag.
    /// </summary>
    public bool IsPunchHoleRemoval
    {
        get => _isPunchHoleRemoval;
        set
        {
            if (CompositionThumbnails?.Count > 0)
            {
                _isPunchHoleRemoval = value;
                foreach (CompositionThumbnailViewModel thumbnailViewModel in CompositionThumbnails)
                {
                    if (thumbnailViewModel.PunchHoleRemoval != value)
                    {
                        thumbnailViewModel.PunchHoleRemoval = value;
                        if (thumbnailViewModel.FullImageBitmap != null)
                        {
                            using Bitmap orgBitmap = thumbnailViewModel.FullImageBitmap.RotateFlipImage(
                                thumbnailViewModel.Rotation,
                                thumbnailViewModel.FlipX);
                            Bitmap? img = ProcessFlags(orgBitmap, thumbnailViewModel);
                            thumbnailViewModel.ModifiedBitmap = img;
                            img?.Dispose();
                        }

                        NotifyOfPropertyChange();
                    }
                }
            }
            else
            {
                _isPunchHoleRemoval = false;
            }

            // Unlike the other toggles, this setter ends without NotifyCanComposition, so the
            // composition Can* properties are not re-read after this toggle changes.
            NotifyOfPropertyChange(() => IsPunchHoleRemoval);
        }
    }

    /// <summary>
    /// Follows the IsDeskew pattern for the invert-text flag, followed by the composition
    /// notifications.
    /// </summary>
    public bool IsInvertText
    {
        get => _isInvertText;
        set
        {
            if (CompositionThumbnails?.Count > 0)
            {
                _isInvertText = value;
                foreach (CompositionThumbnailViewModel thumbnailViewModel in CompositionThumbnails)
                {
                    if (thumbnailViewModel.InvertText != value)
                    {
                        thumbnailViewModel.InvertText = value;
                        if (thumbnailViewModel.FullImageBitmap != null)
                        {
                            using Bitmap orgBitmap = thumbnailViewModel.FullImageBitmap.RotateFlipImage(
                                thumbnailViewModel.Rotation,
                                thumbnailViewModel.FlipX);
                            Bitmap? img = ProcessFlags(orgBitmap, thumbnailViewModel);
                            thumbnailViewModel.ModifiedBitmap = img;
                            img?.Dispose();
                        }

                        NotifyOfPropertyChange();
                    }
                }
            }
            else
            {
                _isInvertText = false;
            }

            NotifyOfPropertyChange(() => IsInvertText);
            NotifyCanComposition();
        }
    }

    /// <summary>
    /// Follows the IsDeskew pattern for the dot-removal flag.
    /// </summary>
    public bool IsDotRemoval
    {
        get => _isDotRemoval;
        set
        {
            if (CompositionThumbnails?.Count > 0)
            {
                _isDotRemoval = value;
                foreach (CompositionThumbnailViewModel thumbnailViewModel in CompositionThumbnails)
                {
                    if (thumbnailViewModel.DotRemoval != value)
                    {
                        thumbnailViewModel.DotRemoval = value;
                        if (thumbnailViewModel.FullImageBitmap != null)
                        {
                            using Bitmap orgBitmap = thumbnailViewModel.FullImageBitmap.RotateFlipImage(
                                thumbnailViewModel.Rotation,
                                thumbnailViewModel.FlipX);
                            Bitmap? img = ProcessFlags(orgBitmap, thumbnailViewModel);
                            thumbnailViewModel.ModifiedBitmap = img;
                            img?.Dispose();
                        }

                        NotifyOfPropertyChange();
                    }
                }
            }
            else
            {
                _isDotRemoval = false;
            }

            NotifyOfPropertyChange(() => IsDotRemoval);
            NotifyCanComposition();
        }
    }

    /// <summary>
    /// Follows the IsDeskew pattern for the line-removal flag.
    /// </summary>
    public bool IsLineRemoval
    {
        get => _isLineRemoval;
        set
        {
            if (CompositionThumbnails?.Count > 0)
            {
                _isLineRemoval = value;
                foreach (CompositionThumbnailViewModel thumbnailViewModel in CompositionThumbnails)
                {
                    if (thumbnailViewModel.LineRemoval != value)
                    {
                        thumbnailViewModel.LineRemoval = value;
                        if (thumbnailViewModel.FullImageBitmap != null)
                        {
                            using Bitmap orgBitmap = thumbnailViewModel.FullImageBitmap.RotateFlipImage(
                                thumbnailViewModel.Rotation,
                                thumbnailViewModel.FlipX);
                            Bitmap? img = ProcessFlags(orgBitmap, thumbnailViewModel);
                            thumbnailViewModel.ModifiedBitmap = img;
                            img?.Dispose();
                        }

                        NotifyOfPropertyChange();
                    }
                }
            }
            else
            {
                _isLineRemoval = false;
            }

            NotifyOfPropertyChange(() => IsLineRemoval);
            NotifyCanComposition();
        }
    }

    #region Resources

    /// <summary>
    /// Icon paths are computed from Can* properties and never stored. A bound image only changes
    /// when a notification for the path itself is raised, as NotifyCan does. For example, once
    /// CanRemoveDocuments turns false, a NotifyCan call switches this path to the disabled image.
    /// </summary>
    public string CloseIconPath => CanRemoveDocuments ? @"assets/img/toolbar/close.15.drop.24x24.png" : @"assets/img/toolbar/closeDisabled.24x24.png";
    public string ClearIconPath => CanClearDocuments ? @"assets/img/toolbar/clear.24x24.png" : @"assets/img/toolbar/clearDisabled.24x24.png";
    /// <summary>
    /// Depends on CanUndoDeletePages. That property is raised by NotifyCanComposition, while this
    /// path is raised only by NotifyCan.
    /// </summary>
    public string UndoIconPath => CanUndoDeletePages ? @"assets/img/undo24x24.png" : @"assets/img/uploadingtoserver.24x24.png";
    /// <summary>
    /// Constant path, so it never needs a change notification.
    /// </summary>
    public string SaveIconPath => @"assets/img/save24x24.png";

    #endregion

    /// <summary>
    /// Raises the document-level Can* states together with the three icon paths that depend on
    /// them, so buttons and their images refresh in one call. Call it after any change that can
    /// affect saving, clearing or removing documents.
    /// </summary>
    private void NotifyCan()
    {
        NotifyOfPropertyChange(() => CanSaveDocument);
        NotifyOfPropertyChange(() => CanClearDocuments);
        NotifyOfPropertyChange(() => CanRemoveDocuments);
        NotifyOfPropertyChange(() => CloseIconPath);
        NotifyOfPropertyChange(() => ClearIconPath);
        NotifyOfPropertyChange(() => UndoIconPath);
    }

    /// <summary>
    /// Raises the collection itself and every composition command state. Bindings then re-read the
    /// thumbnails and the enabled state of each page command after a thumbnail or option change.
    /// </summary>
    private void NotifyCanComposition()
    {
        NotifyOfPropertyChange(() => CompositionThumbnails);
        NotifyOfPropertyChange(() => CanClearComposition);
        NotifyOfPropertyChange(() => CanSaveComposition);
        NotifyOfPropertyChange(() => CanDeletePages);
        NotifyOfPropertyChange(() => CanUndoDeletePages);
        NotifyOfPropertyChange(() => CanDeleteBlankPages);
        NotifyOfPropertyChange(() => CanInsertBlankPage);
        NotifyOfPropertyChange(() => CanInsertSplitterPage);
        NotifyOfPropertyChange(() => CanRotatePagesCcw);
        NotifyOfPropertyChange(() => CanRotatePagesCw);
        NotifyOfPropertyChange(() => CanFlipPages);
        NotifyOfPropertyChange(() => CanCrop);
        NotifyOfPropertyChange(() => CanSaveCompositionDocument);
    }

    /// <summary>
    /// Enabling crop mode changes whether CanCrop holds. CanCrop is raised directly and then again
    /// among the full composition set.
    /// </summary>
    public bool CropEnabled
    {
        get => _cropEnabled;
        set
        {
            _cropEnabled = value;
            NotifyOfPropertyChange(() => CanCrop);
            NotifyCanComposition();
        }
    }
}
