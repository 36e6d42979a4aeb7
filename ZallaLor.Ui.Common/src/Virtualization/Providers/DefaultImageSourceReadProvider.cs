using System.Runtime.Caching;
using System.Threading;
using ZallaLor.Ui.Common.Virtualization.Providers.Interfaces;

namespace ZallaLor.Ui.Common.Virtualization.Providers
{
    /// <summary>
    /// The image source cache the client's documents use: pages at 96 dpi, WPF's own unit, until the
    /// provider is disposed.
    /// </summary>
    public class DefaultImageSourceReadProvider : ImageSourceCacheProvider
    {
        public DefaultImageSourceReadProvider(IBitmapImageReadProvider imageReadProvider, ObjectCache cache)
            : base(imageReadProvider, cache, 96, 96, CancellationToken.None)
        {
        }
    }
}
