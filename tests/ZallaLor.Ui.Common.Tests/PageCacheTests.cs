/*
 * Checks the caching page provider against a stub reader that opens a blank two-page TIFF,
 * generated by the engine in a temp folder unique to each test instance. The stub counts its reads
 * and runs a hook before each one. Tests use the count to tell cache hits from real reads, and the
 * hook to dispose the provider partway through a read. Each instance owns its folder and its
 * MemoryCache and releases both in Dispose.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Caching;
using System.Threading;
using System.Threading.Tasks;
using Braravik.Engine.Standard;
using Xunit;
using ZallaLor.Ui.Common.Virtualization.Providers;
using ZallaLor.Ui.Common.Virtualization.Providers.Helpers;
using ZallaLor.Ui.Common.Virtualization.Providers.Interfaces;

namespace ZallaLor.Ui.Common.Tests
{
    /// <summary>
    /// The page cache over pages the engine reads from a generated two-page TIFF. ImageStoreProvider
    /// and ThumbStoreProvider implement IImageSourceReadProvider (WPF's ImageSource in their method
    /// signatures), so Mono cannot load them; the reader here does what the store provider's
    /// single-document branch does.
    /// </summary>
    public class PageCacheTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without dashes, so each test instance writes its own
        /// pages.tif and never touches another's.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ui-common-tests-" + Guid.NewGuid().ToString("N"));
        private readonly MemoryCache _cache = new MemoryCache("pages");

        public PageCacheTests()
        {
            Directory.CreateDirectory(_folder);
            // Configure checks for the English OCR data at start.
            lock (typeof(PageCacheTests))
            {
                // The lock on the class type keeps parallel test instances from racing on this
                // shared file. An existing file is left as it is.
                var data = AppContext.BaseDirectory + @"BraravikOcr\English.ocrdata";
                if (!File.Exists(data)) File.WriteAllText(data, "");
            }
        }

        private string TwoPageTiff()
        {
            var tiff = Path.Combine(_folder, "pages.tif");
            using (var processor = new DocumentProcessor())
            {
                processor.AddPage(new Bitmap(400, 600), false);
                processor.AddPage(new Bitmap(400, 600), false);
                processor.SaveTiff(tiff, "", false, 90);
            }

            return tiff;
        }

        private sealed class EnginePages : IBitmapImageReadProvider
        {
            private readonly DocumentProcessor _processor = new DocumentProcessor();
            /// <summary>
            /// Interlocked keeps the count exact if pages are read at once from several threads.
            /// </summary>
            public int Reads;
            /// <summary>
            /// Starts as a no-op. It runs after the read is counted and before the engine returns
            /// the page.
            /// </summary>
            public Action OnRead = () => { };

            public EnginePages(string file) => _processor.Open(file, string.Empty, false);

            public int PageCount => _processor.PageCount;

            public event EventHandler<BitmapImageEventArgs> ImageAddedEvent;

            public Task<Bitmap> GetBitmapImageAsync(int pageNumber, bool isSaveComposition = false)
            {
                Interlocked.Increment(ref Reads);
                OnRead();
                // Page numbers start at one, so page 2 maps to index 1 of the first document.
                return Task.FromResult(_processor.GetOriginalPageImage(_processor.Documents[0], pageNumber - 1, 144));
            }
        }

        [Fact]
        public async Task CachedPageIsServedFromTheCacheTheSecondTime()
        {
            var pages = new EnginePages(TwoPageTiff());
            using (var provider = new BitmapImageCacheProvider(pages, _cache, CancellationToken.None))
            {
                Assert.Equal(2, provider.PageCount);

                var first = await provider.GetBitmapImageAsync(2);
                // The same page again must come from the cache rather than the reader.
                var second = await provider.GetBitmapImageAsync(2);

                Assert.Same(first, second);
                Assert.Equal(1, pages.Reads);
                // The 400 by 600 bitmap from TwoPageTiff keeps its size when read back.
                Assert.Equal(new Size(400, 600), first.Size);
            }
        }

        [Fact]
        public async Task CancelledCallerGetsNoPage()
        {
            var pages = new EnginePages(TwoPageTiff());
            using (var cancellation = new CancellationTokenSource())
            using (var provider = new BitmapImageCacheProvider(pages, _cache, cancellation.Token))
            {
                // The token is cancelled before any request, so the test expects the provider to
                // fail without reading at all.
                cancellation.Cancel();

                await Assert.ThrowsAnyAsync<OperationCanceledException>(() => provider.GetBitmapImageAsync(1));
                Assert.Equal(0, pages.Reads);
            }

            // Disposed while the page is read.
            var disposed = new BitmapImageCacheProvider(pages, _cache, CancellationToken.None);
            // Disposing from inside the read lets the test check that the caller still gets a
            // cancellation exception.
            pages.OnRead = disposed.Dispose;
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => disposed.GetBitmapImageAsync(1));
        }

        public void Dispose()
        {
            _cache.Dispose();
            // An IOException during cleanup is ignored, so a folder that is still in use does not
            // fail the test.
            try
            {
                Directory.Delete(_folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
