using System;
using System.Runtime.Caching;

namespace ZallaLor.Ui.Common.Virtualization.Providers.Tools
{
    /// <summary>
    /// The policy every page cache entry is added with: a page not read for a while is dropped, so
    /// a long document does not keep all its pages in memory.
    /// </summary>
    public static class CachePolicy
    {
        private static readonly TimeSpan SlidingExpiration = TimeSpan.FromMinutes(5);

        public static CacheItemPolicy GetCachePolicy()
        {
            return new CacheItemPolicy {SlidingExpiration = SlidingExpiration};
        }
    }
}
