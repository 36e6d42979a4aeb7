using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Caliburn.Micro;
using NLog;
using ZallaLor.Client.UserControls.Interfaces;
using ZallaLor.Client.UserControls.ViewModels;
using ZallaLor.Ui.Common.Types;
using ZallaLor.Ui.Common.Virtualization.Providers;
using ZallaLor.Ui.Common.Virtualization.Providers.Helpers;
using ZallaLor.Ui.Common.Virtualization.Providers.Interfaces;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Owns its image providers, thumbnail store and memory cache, so it must be disposed to
    /// release them and detach the image-added handler.
    /// </summary>
    public class Document : Screen, IDisposable
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly BindableCollection<ThumbnailViewModel> _thumbnails = new BindableCollection<ThumbnailViewModel>();

        /// <summary>
        /// Provider that provides the images.
        /// </summary>
        public ImageStoreProvider ImageStoreProvider { get; }

        /// <summary>
        /// Provider that provides the images.
        /// </summary>
        public IImageSourceReadProvider ImageCacheProvider { get; private set; }

        /// <summary>
        /// Nulable Provider to provide thumbnail images
        /// </summary>
        public ThumbStoreProvider ThumbStoreProvider { get; private set; }

        private readonly IEventAggregator _eventAggregator;

        private MemoryCache MemoryCache { get; set; }
        private int _thumbnailScale;
        private ProgressState _uploadState;

        /// <summary>
        /// Any failure is logged and shown to the user instead of being thrown, so the object can
        /// exist with providers that are null or partly set up.
        /// </summary>
        public Document(string path, IEventAggregator eventAggregator, int thumbnailScale)
        {
            try
            {
                Path = path;
                _eventAggregator = eventAggregator;
                FileName = System.IO.Path.GetFileName(Path);
                _thumbnailScale = thumbnailScale;

                ImageStoreProvider = new ImageStoreProvider(path, CancellationToken.None, DesktopClientMainViewModel._configure);

                // The handler is attached before loading, so every page found by LoadAllImages
                // adds a thumbnail through the event.
                ImageStoreProvider.ImageAddedEvent += ImageStoreProviderOnImageAddedEvent;
                GetProviders(thumbnailScale);
                LoadThumbnails();
            }
            catch (Exception e)
            {
                Logger.Error(e.ToString());
                Notifier.ShowError(Strings.messageLoadDocumentFailed, e.ToString());
            }
        }

        /// <summary>
        /// Disposes the previous cache before making a new one, so a reload never leaves two caches
        /// alive. The cache is named after the path and throws if Path is null.
        /// </summary>
        private MemoryCache GetMemoryCache()
        {
            var memorycache = MemoryCache;
            memorycache?.Dispose();
            return new MemoryCache(Path ?? throw new ArgumentNullException(nameof(Path)));
        }

        /// <summary>
        /// Rebuilds the thumbnail store at 47 pixels per scale step; for example, a scale of 3
        /// gives 141. The old store is disposed first.
        /// </summary>
        private void GetProviders(int thumbnailScale)
        {
            var thumbStoreProvider = ThumbStoreProvider;
            thumbStoreProvider?.Dispose();

            ThumbStoreProvider = new ThumbStoreProvider(ImageStoreProvider, 47 * thumbnailScale);

            MemoryCache = GetMemoryCache();
            ImageCacheProvider = new DefaultImageSourceReadProvider(ThumbStoreProvider, MemoryCache);
        }

        // ReSharper disable once UnusedMember.Global
        public Document(string path)
        {
            Path = path;
            FileName = System.IO.Path.GetFileName(Path);
            
        }

        private void LoadThumbnails()
        {
            ImageStoreProvider.LoadAllImages();
        }

        public void ReloadThumbnails(int thumbnailScale)
        {
            // update size
            _thumbnailScale = thumbnailScale;
            // Skips the reload when there are no pages or the first thumbnail already matches the
            // scale. The integer division assumes Size is a whole multiple of InitialSize.
            if (Thumbnails.Count <= 0 || Thumbnails[0].Size / ThumbnailViewModel.InitialSize == thumbnailScale) return;

            // reload
            Thumbnails.Clear();
            GetProviders(thumbnailScale);
            LoadThumbnails();
        }

        private void ImageStoreProviderOnImageAddedEvent(object sender, BitmapImageEventArgs e)
        {
            AddThumbnail(e.PageNumber);
        }

        private void AddThumbnail(int pageNumber)
        {
            // Uses the scale stored in the field, which ReloadThumbnails updates before it
            // reloads, so new thumbnails get the new size.
            Thumbnails.Add(new ThumbnailViewModel(this, pageNumber, 47 * _thumbnailScale, _eventAggregator));
            // PageCount is computed from Thumbnails, so it needs its own change notice each time a
            // page is added.
            NotifyOfPropertyChange(() => PageCount);
        }

        public void ClearSelection()
        {
            foreach (var page in Thumbnails) page.IsSelected = false;
        }

        public ProgressState UploadState
        {
            get => _uploadState;
            set
            {
                _uploadState = value;
                NotifyOfPropertyChange(() => UploadState);
            }
        }

        /// <summary>
        /// The path of the <see cref="Document"/>
        /// </summary>
        public string Path { get; }

        public string FileName { get; }

        /// <summary>
        /// The position the upload keeps the document at.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Page count this <see cref="Document"/> has
        /// </summary>
        public int PageCount => Thumbnails.Count;

        /// <summary>
        /// The <see cref="ThumbnailViewModel"/>s the <see cref="Document"/> contains
        /// </summary>
        public BindableCollection<ThumbnailViewModel> Thumbnails => _thumbnails;

        /// <summary>
        /// Returns an existing <see cref="Bitmap"/> or loads it from a file and caches it
        /// </summary>
        /// <param name="pageNumber"></param>
        /// <returns></returns>
        public async Task<Bitmap> GetBitmapImageAsync(int pageNumber)
        {
            return await ImageStoreProvider.GetBitmapImageAsync(pageNumber);
        }

        /// <summary>
        /// A page's thumbnail, through the memory cache or straight from the thumbnail store.
        /// </summary>
        public Task<ImageSource> GetThumbnailAsync(int pageNumber, bool cache)
        {
            IImageSourceReadProvider provider = cache ? ImageCacheProvider : ThumbStoreProvider;
            return provider.GetImageSourceAsync(DesktopClientMainViewModel._configure, pageNumber);
        }

        /// <summary>The label of a document that came in and is not yet uploaded.</summary>
        public const string StatusIncoming = "Incoming";

        /// <summary>Still being read: it has its pages' store but no page yet.</summary>
        public DocumentState State => ImageStoreProvider != null && PageCount == 0 ? DocumentState.Pending : DocumentState.Loaded;

        /// <summary>The upload state as the workspace counts it, read from UploadState.</summary>
        public DocumentUploadState Status
        {
            get
            {
                switch (UploadState)
                {
                    case ProgressState.Busy:
                    case ProgressState.InProgress:
                    case ProgressState.Running:
                    case ProgressState.Processing:
                        return DocumentUploadState.Uploading;
                    case ProgressState.Done:
                    case ProgressState.Success:
                    case ProgressState.Completed:
                    case ProgressState.UploadSuccessful:
                    case ProgressState.UploadDone:
                        return DocumentUploadState.Uploaded;
                    default:
                        return DocumentUploadState.Toupload;
                }
            }
        }

        /// <summary>Where the document came from: a file, or pages of the composition saved as one.</summary>
        public DocumentSource DocumentSource { get; set; }

        public DocType DocType { get; set; }

        /// <summary>The picture file, for a document the camera took.</summary>
        public string Photo { get; set; }

        // How an export (Word, Excel, text) reads the document.
        public bool IsAsync { get; set; } = true;
        public bool UsePageNumbers { get; set; } = true;

        /// <summary>The connector provider that refused the document, when one did.</summary>
        public object RejectedRenmeNexProvider { get; set; }

        /// <summary>The annotations (signature, stamp, mask, ...) standing on the document.</summary>
        public List<IToolboxItem> AnnotationsToolboxCollection { get; } = new List<IToolboxItem>();

        public string OriginalExtension => System.IO.Path.GetExtension(Path);

        private bool _imageProcessing;

        /// <summary>Whether ImageBitmap gives the page as the engine makes it with the workspace's settings (processing, masks).</summary>
        public void ModifyDocument(bool imageProcessing)
        {
            _imageProcessing = imageProcessing;
        }

        /// <summary>The first page as a bitmap (the caller owns it), processed when ModifyDocument asked for it.</summary>
        public Bitmap ImageBitmap
        {
            get
            {
                var page = GetBitmapImageAsync(1).GetAwaiter().GetResult();
                if (!_imageProcessing || !Braravik.Engine.Standard.DocumentProcessor.TestRedaction(page, out var processed, true, DesktopClientMainViewModel._configure))
                    return page;
                page.Dispose();
                return processed;
            }
        }

        private (bool IsPdf, Stream File)? _loadedDocumentInformation;

        /// <summary>Whether the file is a PDF, and its content read into memory once (rewind it after use).</summary>
        public (bool IsPdf, Stream File) LoadedDocumentInformation =>
            _loadedDocumentInformation ??= (string.Equals(OriginalExtension, ".pdf", StringComparison.OrdinalIgnoreCase), new MemoryStream(File.ReadAllBytes(Path)));

        /// <summary>Writes the image as targetPath\fileName+extension (in the format the extension names), with its metadata beside it.</summary>
        public Task UploadEditedSaveImage(string fileName, string extension, string targetPath, Bitmap image, object metadata, bool edited)
        {
            var target = System.IO.Path.Combine(targetPath, fileName + extension);
            image.Save(target, ImageFormatOf(extension));
            return WriteMetadataAsync(target, metadata);
        }

        /// <summary>Writes the file content as targetPath\fileName+extension, with its metadata beside it.</summary>
        public async Task UploadEditedSaveImage(string fileName, string extension, string targetPath, Stream file, object metadata, bool edited)
        {
            var target = System.IO.Path.Combine(targetPath, fileName + extension);
            using (var output = File.Create(target))
                await file.CopyToAsync(output);
            file.Position = 0;
            await WriteMetadataAsync(target, metadata);
        }

        private static ImageFormat ImageFormatOf(string extension)
        {
            switch (extension.ToLowerInvariant())
            {
                case ".jpg":
                case ".jpeg": return ImageFormat.Jpeg;
                case ".png": return ImageFormat.Png;
                case ".bmp": return ImageFormat.Bmp;
                case ".gif": return ImageFormat.Gif;
                default: return ImageFormat.Tiff;
            }
        }

        // The metadata as JSON in <file>.json; none is written when there is none.
        private static Task WriteMetadataAsync(string target, object metadata)
        {
            if (metadata == null)
                return Task.CompletedTask;
            using (var writer = File.CreateText(target + ".json"))
                ServiceStack.Text.JsonSerializer.SerializeToWriter(metadata, metadata.GetType(), writer);
            return Task.CompletedTask;
        }

        /// <summary>The page written as an image file in the temporary folder, for its thumbnail (Clean deletes it).</summary>
        public async Task<HighQualityPages> OpenPageFromPdfAsync(int pageNumber, bool original)
        {
            var fileName = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName() + ".png");
            using (var page = await GetBitmapImageAsync(pageNumber))
                page.Save(fileName, ImageFormat.Png);
            return new HighQualityPages(new[] { fileName });
        }

        /// <summary>The first page's thumbnail, once the document has a page.</summary>
        public ThumbnailViewModel DocumentQualityThumbnail => Thumbnails.FirstOrDefault();

        /// <summary>Turns every page thumbnail by angle degrees counter-clockwise.</summary>
        public void RotateAllThumbnails(int angle)
        {
            TransformThumbnails(new RotateTransform(-angle), page => page.RotateFlipImage(angle, false));
        }

        /// <summary>Mirrors every page thumbnail: "vertical" top to bottom, otherwise left to right.</summary>
        public void FlipAllThumbnails(string attribute)
        {
            var vertical = string.Equals(attribute, "vertical", StringComparison.OrdinalIgnoreCase);
            TransformThumbnails(vertical ? new ScaleTransform(1, -1) : new ScaleTransform(-1, 1), page => page.RotateFlipImage(vertical ? 180 : 0, true));
        }

        // Each thumbnail shown turned at once; the page itself gets the edit in its history (made when it is shown large).
        private void TransformThumbnails(System.Windows.Media.Transform transform, Func<Bitmap, Bitmap> edit)
        {
            foreach (var page in Thumbnails)
                page.ActionHistory.Add(edit);
            foreach (var page in Thumbnails.Where(t => t.Thumbnail is System.Windows.Media.Imaging.BitmapSource))
            {
                var turned = new System.Windows.Media.Imaging.TransformedBitmap((System.Windows.Media.Imaging.BitmapSource)page.Thumbnail, transform);
                turned.Freeze();
                page.Thumbnail = turned;
            }
        }

        public void Dispose()
        {
            // The handler is removed before the provider is disposed, so no late event can add a
            // thumbnail to a disposed document.
            if (ImageStoreProvider != null)
                ImageStoreProvider.ImageAddedEvent -= ImageStoreProviderOnImageAddedEvent;
            ImageStoreProvider?.Dispose();
            ImageCacheProvider?.Dispose();
            ThumbStoreProvider?.Dispose();
            foreach (var page in _thumbnails)
            {
                // Clears the thumbnail images held by each page so they can be freed along with
                // the providers.
                page.Thumbnail = null;
            }

            MemoryCache?.Dispose();
        }
    }
}
