using System;
using System.Drawing;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using ZallaLor.Ui.Common.Virtualization.Providers.Interfaces;
using ZallaLor.Ui.Common.Virtualization.Providers.Tools;

namespace ZallaLor.Ui.Common.Virtualization.Providers
{
    /// <summary>
    /// Cache provider that hands out pages as System.Drawing bitmaps, keyed in the shared cache by
    /// page number.
    /// </summary>
    public class BitmapImageCacheProvider : ImageCacheProvider, IBitmapImageReadProvider
    {        
        public BitmapImageCacheProvider(IBitmapImageReadProvider imageReadProvider, ObjectCache cache, CancellationToken cancellationToken)
            : base(imageReadProvider, cache, cancellationToken)
        {

        }
        
        public async Task<Bitmap> GetBitmapImageAsync(int pageNumber, bool isSaveComposition = false)
        {            
            // Taken before the work starts, so a Dispose while the page is read, which drops the
            // source, ends the work with a cancellation.
            var token = CancellationTokenSource.Token;
            var bitmap = await Task.Run(async () => 
            {
                token.ThrowIfCancellationRequested();

                string key = pageNumber.ToString();
                // The key is only the page number, so an entry stored by another provider on the
                // same cache (such as a display-ready image) may sit under it; only a bitmap is reused.
                var cachedImageStream = Cache.Get(key) as Bitmap;
                if (cachedImageStream != null)
                {
                    return cachedImageStream;
                }

                var imageStream = await ImageReadProvider.GetBitmapImageAsync(pageNumber);

                // The page is cached before the second cancellation check, so a cancelled request
                // still leaves its fetched bitmap in the cache.
                Cache.Add(key, imageStream, CachePolicy.GetCachePolicy());

                token.ThrowIfCancellationRequested();
                                
                return (Bitmap)imageStream;
            });

            return bitmap;
        }
    }
}
