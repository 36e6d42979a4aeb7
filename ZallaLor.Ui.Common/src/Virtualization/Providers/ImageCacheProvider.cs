/*
 * Shares one page cache and one page reader between derived providers and relays the reader's
 * image-added notifications to this provider's own listeners. The constructor links a cancellation
 * source to the caller's token and subscribes to the reader. Each notification stores a
 * display-ready image under the page number's text and then re-raises the event. Dispose cancels
 * and clears the linked source and unsubscribes from the reader, so a second call finds both
 * fields null and does nothing.
 */
using System;
using System.Runtime.Caching;
using System.Threading;
using ZallaLor.Ui.Common.Virtualization.Providers.Helpers;
using ZallaLor.Ui.Common.Virtualization.Providers.Interfaces;
using ZallaLor.Ui.Common.Virtualization.Providers.Tools;

namespace ZallaLor.Ui.Common.Virtualization.Providers
{
    public abstract class ImageCacheProvider : IDisposable
    {
        private readonly string key = Guid.NewGuid() + ".jpg";
        protected readonly ObjectCache Cache;
        protected IBitmapImageReadProvider ImageReadProvider;
        protected CancellationTokenSource CancellationTokenSource;

        protected ImageCacheProvider(IBitmapImageReadProvider imageReadProvider, ObjectCache cache, CancellationToken cancellationToken)
        {
            // A linked source cancels when the caller's token does, and Dispose can cancel it
            // without touching the caller's token.
            CancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            this.Cache = cache;
            this.ImageReadProvider = imageReadProvider;

            this.ImageReadProvider.ImageAddedEvent += this.OnImageAddedEvent;
        }        

        private void OnImageAddedEvent(object sender, BitmapImageEventArgs e)
        {
            var key = e.PageNumber.ToString();
            var imageSource = e.Image.ToBitmapImageSource();

            // Uses the same key that derived providers look up, so a later request for this page
            // can be served from the cache.
            this.Cache.Add(key, imageSource, CachePolicy.GetCachePolicy());
            this.DoImageAddedEvent(e.Image, e.PageNumber);
        }

        /// <summary>
        /// Raised only after the page is cached, with this provider as the sender.
        /// </summary>
        private void DoImageAddedEvent(System.Drawing.Bitmap image, int pageNumber) => this.ImageAddedEvent?.Invoke(this, new BitmapImageEventArgs(image, pageNumber));

        public event EventHandler<BitmapImageEventArgs> ImageAddedEvent;

        public int PageCount => this.ImageReadProvider.PageCount;

        public void Dispose(bool disposing)
        {
            if (CancellationTokenSource != null)
            {
                CancellationTokenSource.Cancel();
                // The source is cancelled in both cases; with disposing false it is only cancelled
                // and then dropped.
                if (disposing) CancellationTokenSource.Dispose();

                CancellationTokenSource = null;
            }
            
            if (this.ImageReadProvider != null)
            {
                this.ImageReadProvider.ImageAddedEvent -= this.OnImageAddedEvent;
                this.ImageReadProvider = null;
            }
        }
        
        public void Dispose() => this.Dispose(true);
    }
}
