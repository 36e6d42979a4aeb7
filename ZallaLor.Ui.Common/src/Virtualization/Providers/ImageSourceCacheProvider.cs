/*
 * Turns pages from a bitmap reader into WPF image sources, optionally passing them through an
 * image processor first. An unprocessed page is converted at the thumbnail DPI and cached under
 * its page number. A cached interop bitmap is reused only when no processing is asked for. A
 * processed page bypasses the cache: it is converted to a TIFF-page bitmap, transformed, copied
 * into a memory image, and then disposed. The bitmap from the reader is disposed after each
 * conversion, whichever branch ran.
 */
using System.Runtime.Caching;
using System.Threading.Tasks;
using System.Windows.Media;
using Braravik.Engine.Standard;
using ZallaLor.Ui.Common.Virtualization.Providers.Interfaces;
using ZallaLor.Ui.Common.Virtualization.Providers.Tools;
using System.Threading;
using System.Windows.Interop;

namespace ZallaLor.Ui.Common.Virtualization.Providers
{
    public class ImageSourceCacheProvider : ImageCacheProvider, IImageSourceReadProvider
    {
        private readonly double thumbnailDpiX;
        private readonly double thumbnailDpiY;

        public double ThumbnailDpiX { get { return thumbnailDpiX; } }
        public double ThumbnailDpiY { get { return thumbnailDpiY; } }

        public ImageSourceCacheProvider(IBitmapImageReadProvider imageReadProvider, ObjectCache cache, double thumbnailDpiX, double thumbnailDpiY, CancellationToken cancellationToken)
            : base(imageReadProvider, cache, cancellationToken)
        {
            this.thumbnailDpiX = thumbnailDpiX;
            this.thumbnailDpiY = thumbnailDpiY;
        }

        /// <summary>
        /// A value of 0 means no processing; any other value is passed on to TransformImage
        /// unchanged.
        /// </summary>
        public async Task<ImageSource> GetImageSourceAsync(Configure configure, int pageNumber, int imageProcessingFeatures = 0)
        {
            // Taken before the work starts, so a Dispose while the page is read, which drops the
            // source, ends the work with a cancellation.
            var token = CancellationTokenSource.Token;
            var imageSource = await Task.Run(async () => 
            {
                token.ThrowIfCancellationRequested();

                string key = pageNumber.ToString();                
                
                var cachedImageStream = Cache.Get(key);
                // A cached entry of any other type, such as a plain bitmap stored by a sibling
                // provider, falls through, and the page is read again.
                if (imageProcessingFeatures == 0 && cachedImageStream is InteropBitmap cachedImageStreamInteropBitmap)
                {
                    return cachedImageStreamInteropBitmap;
                }

                object imageStream = await ImageReadProvider.GetBitmapImageAsync(pageNumber);

                System.Drawing.Bitmap image = default;
                // Kept in its own variable so that the finally block disposes the reader's bitmap
                // even when conversion or processing throws.
                System.Drawing.Bitmap original = (System.Drawing.Bitmap)imageStream;

                try
                {
                    if (imageProcessingFeatures == 0)
                    {
                        imageStream = original.ToBitmapImageSource(ThumbnailDpiX, ThumbnailDpiY);
                    }
                    else
                    {
                        var converted = ((System.Drawing.Bitmap)imageStream).ToTiffPageBitmap();
                        // With disposeOriginal false, the converted bitmap stays owned here.
                        var processor = new ImageProcessor(converted, disposeOriginal: false)
                        {
                            Config = configure
                        };
                        processor.TransformImage(out image, imageProcessingFeatures);
                        // The converted bitmap is disposed only when the transform produced a new
                        // one, so a result that reuses it is not disposed.
                        if (!ReferenceEquals(converted, image))
                        {
                            converted.Dispose();
                        }

                        imageStream = image;
                    }
                }
                finally
                {
                    if (original != null)
                    {
                        original.Dispose();
                    }
                }

                // Only an unprocessed result is stored; ObjectCache.Add does not replace an
                // existing entry.
                if (imageProcessingFeatures == 0)
                {
                    Cache.Add(key, imageStream, CachePolicy.GetCachePolicy());
                }

                // Checked after the cache write, so a request cancelled during the read still
                // leaves the page cached.
                token.ThrowIfCancellationRequested();

                // The unprocessed branch produces an interop bitmap, which is returned as it is.
                if (imageStream is InteropBitmap imageStreamInteropBitmap)
                {
                    return imageStreamInteropBitmap;
                }
                    
                // A processed bitmap is copied into a WPF image and then disposed; it is never
                // held by the cache.
                ImageSource imageSource1 = ((System.Drawing.Bitmap)imageStream).ToMemoryBitmapImage();
                if (imageStream is System.Drawing.Bitmap toDispose)
                {
                    toDispose.TryDispose();
                }

                return imageSource1;
            }, token);

            return imageSource;
        }
    }
}
