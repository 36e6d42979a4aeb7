using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using Braravik.Engine.Standard;
using Braravik.Engine.Standard.Models;
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Converters;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.UserControls.Helpers;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Ui.Common.Virtualization.Providers.Tools;

namespace ZallaLor.Client.UserControls.ViewModels
{
    /// <summary>
    /// A page of the composition: a document page (or a blank/splitter page without a document) with
    /// the number it shows in the composition. Deleting marks it Deleted and publishes DeletePageEvent;
    /// undo restores its type and publishes UndoDeletePageEvent.
    /// </summary>
    public class CompositionThumbnailViewModel : ThumbnailViewModelBase
    {
        private CompositionType _compositionType;
        private CompositionType _typeBeforeDelete;
        private int _displayPageNumber;
        private Bitmap _fullImageBitmap;
        private Bitmap _modifiedBitmap;
        private Bitmap _thumbnailBitmap;

        public CompositionThumbnailViewModel(Document document, int pageNumber, int thumbnailHeight, IEventAggregator eventAggregator, int displayPageNumber)
            : base(document, pageNumber, thumbnailHeight, eventAggregator)
        {
            DisplayPageNumber = displayPageNumber;
            if (document == null)
                IsBusy = false;
        }

        public CompositionThumbnailViewModel(CompositionThumbnailViewModel source)
            : this(source.Document, source.PageNumber, (int)source.IntHeight, source.EventAggregator, source.DisplayPageNumber)
        {
            CompositionType = source.CompositionType;
            IsBlank = source.IsBlank;
            BlankPageIsDeletable = source.BlankPageIsDeletable;
            Caption = source.Caption;
            Thumbnail = source.Thumbnail;
            // A page made in the workspace holds its image only in RawData; a document page reads its own.
            if (source.Document == null)
                RawData = source.RawData;
            Rotation = source.Rotation;
            FlipX = source.FlipX;
            ImageProcessingChain.AddRange(source.ImageProcessingChain);
        }

        public CompositionType CompositionType
        {
            get { return _compositionType; }
            set
            {
                if (value == CompositionType.Deleted && _compositionType != CompositionType.Deleted)
                    _typeBeforeDelete = _compositionType;
                _compositionType = value;
                NotifyOfPropertyChange(() => CompositionType);
                NotifyOfPropertyChange(() => IsDeleted);
            }
        }

        public bool IsDeleted => CompositionType == CompositionType.Deleted;

        public bool IsBlank { get; set; }

        public bool BlankPageIsDeletable { get; set; } = true;

        public int DisplayPageNumber
        {
            get { return _displayPageNumber; }
            set
            {
                _displayPageNumber = value;
                NotifyOfPropertyChange(() => DisplayPageNumber);
            }
        }

        public void Delete()
        {
            if (IsDeleted || (IsBlank && !BlankPageIsDeletable))
                return;
            CompositionType = CompositionType.Deleted;
            EventAggregator?.PublishOnUIThread(new DeletePageEvent(this));
        }

        public void UndoDelete()
        {
            if (!IsDeleted)
                return;
            CompositionType = _typeBeforeDelete;
            EventAggregator?.PublishOnUIThread(new UndoDeletePageEvent(this));
        }

        public ThumbnailState State =>
            IsDeleted ? ThumbnailState.Deleted
            : CompositionType == CompositionType.Splitter ? ThumbnailState.Separator
            : CompositionType == CompositionType.InsertedBlankPage ? ThumbnailState.Blank
            : IsEdited ? ThumbnailState.Edited : ThumbnailState.Loaded;

        /// <summary>The composition step standing on the page, read from and written to its CompositionType.</summary>
        public override CompositionActionType? CompositionAction
        {
            get
            {
                switch (CompositionType)
                {
                    case CompositionType.Deleted: return CompositionActionType.Delete;
                    case CompositionType.Splitter: return CompositionActionType.InsertSplitter;
                    case CompositionType.InsertedBlankPage: return CompositionActionType.Insert;
                    default: return null;
                }
            }
            set
            {
                if (value == CompositionActionType.Delete)
                    Delete();
                else if (value == null)
                    UndoDelete();
                else
                    CompositionType = value == CompositionActionType.Insert ? CompositionType.InsertedBlankPage : CompositionType.Splitter;
            }
        }

        public override CompositionThumbnailViewModel Copy()
        {
            return new CompositionThumbnailViewModel(this);
        }

        /// <summary>The annotation controls placed on the page (the view puts them back on its canvas).</summary>
        public List<UIElement> Children { get; } = new List<UIElement>();

        /// <summary>A page is edited once annotation controls stand on it.</summary>
        public bool IsEdited => Children.Count > 0;

        /// <summary>The annotations the page's controls stand for.</summary>
        public IEnumerable<IToolboxItem> ToolboxItems => Children.OfType<FrameworkElement>().Select(c => c.DataContext).OfType<IToolboxItem>();

        /// <summary>Lets go of the page image read from the document and of its thumbnail (both are read again when needed); the edits stay.</summary>
        public void UnloadImage()
        {
            _fullImageBitmap?.Dispose();
            _fullImageBitmap = null;
            Thumbnail = null;
            LoadState = ThumbnailLoadState.Empty;
        }

        /// <summary>Degrees counter-clockwise the page is turned by.</summary>
        public int Rotation { get; set; }

        /// <summary>Whether the page is mirrored left to right.</summary>
        public bool FlipX { get; set; }

        public bool CanRotateCw => CompositionType == CompositionType.DocumentPage && Document != null;

        public bool CanRotateCcw => CanRotateCw;

        public bool CanFlip => CanRotateCw;

        /// <summary>Turns the page as shown; on a mirrored page that is the other way round on the unmirrored image.</summary>
        public void Rotate(int angle)
        {
            Rotation = ((Rotation + (FlipX ? -angle : angle)) % 360 + 360) % 360;
            Rebuild();
        }

        /// <summary>"vertical" mirrors top to bottom (a left-right mirror turned half a circle), anything else left to right.</summary>
        public void Flip(string attribute)
        {
            FlipX = !FlipX;
            if (attribute == "vertical")
                Rotation = (Rotation + 180) % 360;
            Rebuild();
        }

        // The shown image made anew from the full page: turned, mirrored, then the page's processing applied.
        private void Rebuild()
        {
            if (FullImageBitmap == null)
                return;
            using (var turned = FullImageBitmap.RotateFlipImage(Rotation, FlipX))
            {
                if (ImageProcessingFeatures == 0)
                {
                    ModifiedBitmap = turned;
                    return;
                }
                Bitmap processed = null;
                using (var processor = new ImageProcessor(turned, false) { Config = DesktopClientMainViewModel._configure })
                    processor.Process(ref processed, ImageProcessingFeatures);
                ModifiedBitmap = processed;
                processed?.Dispose();
            }
        }

        /// <summary>The page as its document holds it (read once).</summary>
        public Bitmap FullImageBitmap
        {
            get
            {
                if (_fullImageBitmap == null && RawData != null)
                {
                    using (var stream = new MemoryStream(RawData))
                    using (var read = new Bitmap(stream))
                        _fullImageBitmap = CopyOf(read);
                }
                return _fullImageBitmap;
            }
        }

        /// <summary>The page after its edits; the setter keeps a copy (the caller may dispose what it hands in) and shows it.</summary>
        public Bitmap ModifiedBitmap
        {
            get { return _modifiedBitmap; }
            set
            {
                _modifiedBitmap?.Dispose();
                _modifiedBitmap = value == null ? null : CopyOf(value);
                if (_modifiedBitmap != null)
                    CreateThumbnailBitmap(_modifiedBitmap);
            }
        }

        /// <summary>A copy of the page as it is shown (edited, else as read), for saving; the caller owns it.</summary>
        public Bitmap Image
        {
            get
            {
                var shown = ModifiedBitmap ?? FullImageBitmap;
                return shown == null ? null : CopyOf(shown);
            }
        }

        // A copy in the same pixel format (a black-and-white page stays 1 bit).
        private static Bitmap CopyOf(Bitmap bitmap) => bitmap.Clone(new Rectangle(0, 0, bitmap.Width, bitmap.Height), bitmap.PixelFormat);

        public string ImagePath => Document?.Path;

        public Bitmap ThumbnailBitmap
        {
            get { return _thumbnailBitmap; }
            set
            {
                _thumbnailBitmap?.Dispose();
                _thumbnailBitmap = value;
                Thumbnail = value?.ToBitmapImageSource();
                LoadState = ThumbnailLoadState.Loaded;
            }
        }

        public void CreateThumbnailBitmap(Bitmap source)
        {
            if (source == null)
                return;
            // At the thumbnail's height, the width following the image (a turned page is wider).
            Thumbnail = source.CreateImageSource((int)(Height * source.Width / source.Height), (int)Height);
            LoadState = ThumbnailLoadState.Loaded;
        }

        public ThumbnailLoadState LoadState { get; set; }

        // The page's image processing steps.
        public bool IsBinarization { get => Has(ImageOperation.Binarization); set => Set(ImageOperation.Binarization, value); }
        public bool DeleteBorder { get => Has(ImageOperation.DeleteBorder); set => Set(ImageOperation.DeleteBorder, value); }
        public bool DeleteBlankPages { get => Has(ImageOperation.RemoveBlank); set => Set(ImageOperation.RemoveBlank, value); }
        public bool DeleteWhitespace { get => Has(ImageOperation.DeleteWhiteSpace); set => Set(ImageOperation.DeleteWhiteSpace, value); }
        public bool Orientation { get => Has(ImageOperation.Orientation); set => Set(ImageOperation.Orientation, value); }
        public bool Deskew { get => Has(ImageOperation.Deskew); set => Set(ImageOperation.Deskew, value); }
        public bool Denoise { get => Has(ImageOperation.Denoise); set => Set(ImageOperation.Denoise, value); }
        public bool Smoothing { get => Has(ImageOperation.Sharpen); set => Set(ImageOperation.Sharpen, value); }
        public bool PunchHoleRemoval { get => Has(ImageOperation.RemovePunchHole); set => Set(ImageOperation.RemovePunchHole, value); }
        public bool InvertText { get => Has(ImageOperation.InvertText); set => Set(ImageOperation.InvertText, value); }
        public bool DotRemoval { get => Has(ImageOperation.DotRemoval); set => Set(ImageOperation.DotRemoval, value); }
        public bool LineRemoval { get => Has(ImageOperation.LineRemoval); set => Set(ImageOperation.LineRemoval, value); }

        public List<ImageOperation> ImageProcessingChain { get; } = new List<ImageOperation>();

        private bool Has(ImageOperation operation) => ImageProcessingChain.Contains(operation);

        private void Set(ImageOperation operation, bool on)
        {
            ImageProcessingChain.Remove(operation);
            if (on)
                ImageProcessingChain.Add(operation);
        }

        /// <summary>The steps of the chain the engine runs (the others have no engine feature).</summary>
        public ImageProcessingFeatures ImageProcessingFeatures
        {
            get
            {
                ImageProcessingFeatures features = 0;
                if (IsBinarization) features |= ImageProcessingFeatures.Binarization;
                if (Orientation) features |= ImageProcessingFeatures.Orientation;
                if (Deskew) features |= ImageProcessingFeatures.Deskew;
                if (Denoise) features |= ImageProcessingFeatures.Denoise;
                if (Smoothing) features |= ImageProcessingFeatures.Smoothing;
                if (DotRemoval) features |= ImageProcessingFeatures.DotRemoval;
                if (InvertText) features |= ImageProcessingFeatures.InvertText;
                if (LineRemoval) features |= ImageProcessingFeatures.LineRemoval;
                return features;
            }
        }

        /// <summary>A black-and-white (1 bit) page.</summary>
        public bool IsBitonal => (ModifiedBitmap ?? FullImageBitmap)?.PixelFormat == PixelFormat.Format1bppIndexed;

        public int NumberOfPages => Document?.PageCount ?? 1;

        public BindableCollection<ThumbnailViewModel> Pages => Document?.Thumbnails ?? new BindableCollection<ThumbnailViewModel>();

        /// <summary>Set on the workspace's current page (SelectedCompositionThumbnail).</summary>
        public bool CanChangeZoom { get; set; }

        // Every item is one page; none stands for several pages shown as one tile.
        public ThumbnailType Type => ThumbnailType.Page;

        public CompositionStatus Status { get; set; }

        // What the page is and holds; carried over when the composition is rebuilt.
        public bool Sign { get; set; }
        public bool Initial { get; set; }
        public bool IsShowingEdits { get; set; }
        public int ImageAddSource { get; set; }
        public bool IsLoading { get; set; }
        public bool CreativeMode { get; set; }
        public bool DisableCreativeMode { get; set; }
        public bool IsCurrentDocument { get; set; }
        public bool IsDocBinary { get; set; }
        public bool IsExcel { get; set; }
        public bool IsLandscape { get; set; }
        public bool IsMetadata { get; set; }
        public bool IsRemove { get; set; }
        public bool IsRotary { get; set; }
        public bool IsScanned { get; set; }
        public string RowMetadata { get; set; }
    }
}
