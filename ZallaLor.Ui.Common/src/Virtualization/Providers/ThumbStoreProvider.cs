/*
 * Wraps another bitmap provider and turns its pages into thumbnails. It subscribes to the inner
 * provider's ImageAddedEvent, shrinks each incoming bitmap to the fixed thumbnail size and
 * re-raises it with the same page number, disposing the thumbnail after handlers return. On-demand
 * requests pass straight through to the inner provider, and image sources are built from those
 * bitmaps at the thumbnail dpi. A linked token source cancels pending requests on Dispose, which
 * also unsubscribes from the inner provider.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using ZallaLor.Ui.Common.Virtualization.Providers.Helpers;
using ZallaLor.Ui.Common.Virtualization.Providers.Interfaces;

namespace ZallaLor.Ui.Common.Virtualization.Providers
{
    /// <summary>
    /// Get thumbnail from BitmapProvider
    /// </summary>
    public class ThumbStoreProvider : IImageSourceReadProvider, IBitmapImageReadProvider
    {
        private readonly int _thumbnailHeight;
        private readonly int _thumbnailWidth;
        private readonly double _thumbnailDpiX;
        private readonly double _thumbnailDpiY;

        private IBitmapImageReadProvider _imageReadProvider;
        private CancellationTokenSource _cancellationTokenSource;

        public ThumbStoreProvider(IBitmapImageReadProvider imageReadProvider, int thumbnailHeight, double thumbnailDpiX, double thumbnailDpiY, CancellationToken cancellationToken)
        {
            // Linked so that either the caller's token or Dispose cancels queued requests.
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);

            _thumbnailHeight = thumbnailHeight;
            _thumbnailDpiX = thumbnailDpiX;
            _thumbnailDpiY = thumbnailDpiY;
            // Width is fixed at 3.5 times the height, so a height of 100 gives a width of 350
            // pixels.
            _thumbnailWidth = (int)(ThumbnailHeight * 3.5f);

            _imageReadProvider = imageReadProvider;
            // The subscription keeps this provider attached to the inner one until Dispose removes
            // it.
            _imageReadProvider.ImageAddedEvent += OnImageAddedEvent;
        }

        /// <summary>
        /// Thumbnails of the given height at 96 dpi, WPF's own unit, until the provider is disposed.
        /// </summary>
        public ThumbStoreProvider(IBitmapImageReadProvider imageReadProvider, int thumbnailHeight)
            : this(imageReadProvider, thumbnailHeight, 96, 96, CancellationToken.None)
        {
        }

        private int ThumbnailHeight => _thumbnailHeight;
        private int ThumbnailWidth => _thumbnailWidth;
        private double ThumbnailDpiX => _thumbnailDpiX;
        private double ThumbnailDpiY => _thumbnailDpiY;

        private void OnImageAddedEvent(object sender, BitmapImageEventArgs e)
        {
            // The incoming bitmap belongs to the inner provider and may be disposed once this
            // handler returns, so the thumbnail is made right away.
            var thumb = e.Image.Resize(ThumbnailWidth, ThumbnailHeight);
            try
            {
                DoImageAddedEvent(thumb, e.PageNumber);
            }
            finally
            {
                // Handlers receive a bitmap that is disposed as soon as they return.
                thumb?.Dispose();
            }
        }

        /// <summary>
        /// trigger image added event
        /// </summary>
        private void DoImageAddedEvent(Bitmap image, int pageNumber)
        {
            ImageAddedEvent?.Invoke(this, new BitmapImageEventArgs(image, pageNumber));
        }

        /// <summary>
        /// Page count
        /// </summary>
        public int PageCount => _imageReadProvider.PageCount;

        public event EventHandler<BitmapImageEventArgs> ImageAddedEvent;

        /// <summary>
        /// Get bitmap from Document Processor
        /// </summary>
        public Task<Bitmap> GetBitmapImageAsync(int pageNumber, bool isSaveComposition = false)
        {
            // Returns the inner provider's full-size bitmap, not a thumbnail; the work is
            // cancelled if the token has fired before it runs.
            return Task.Run(async () =>
            {
                var cancellationToken = _cancellationTokenSource.Token;
                cancellationToken.ThrowIfCancellationRequested();

                return await _imageReadProvider.GetBitmapImageAsync(pageNumber, isSaveComposition);
            }, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Get image source from Document Processor
        /// </summary>
        public Task<ImageSource> GetImageSourceAsync(Braravik.Engine.Standard.Configure configure, int pageNumber, int imageProcessingFeatures = 0)
        {
            return Task.Run(async () =>
            {
                var cancellationToken = _cancellationTokenSource.Token;
                cancellationToken.ThrowIfCancellationRequested();

                // The fetched bitmap is disposed when the block exits, after conversion.
                using (var bitmapPage = await GetBitmapImageAsync(pageNumber))
                {
                    // Checked again after the await, so a cancellation during the fetch discards
                    // the result instead of converting it.
                    cancellationToken = _cancellationTokenSource.Token;
                    cancellationToken.ThrowIfCancellationRequested();

                    return  bitmapPage.ToImageSource(ThumbnailDpiX, ThumbnailDpiY);
                }
            }, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// dispose image provider
        /// </summary>
        public void Dispose(bool disposing)
        {
            // The source is cancelled and cleared once; later calls skip this block.
            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Cancel();

                if (disposing)
                {
                    _cancellationTokenSource.Dispose();
                }

                _cancellationTokenSource = null;
            }

            if (_imageReadProvider == null) return;

            // Unsubscribing stops further thumbnails and releases the inner provider's reference
            // to this handler.
            _imageReadProvider.ImageAddedEvent -= OnImageAddedEvent;
            _imageReadProvider = null;
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
