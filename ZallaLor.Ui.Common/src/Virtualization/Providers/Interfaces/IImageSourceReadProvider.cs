using Braravik.Engine.Standard;
using System.Threading.Tasks;
using System.Windows.Media;

namespace ZallaLor.Ui.Common.Virtualization.Providers.Interfaces
{
    public interface IImageSourceReadProvider : IImageReadProviderBase
    {
        /// <summary>
        /// Image processing features default to zero, and the configuration comes from the Braravik
        /// engine.
        /// </summary>
        Task<ImageSource> GetImageSourceAsync(
             Configure configure, int pageNumber, int imageProcessingFeatures = 0);

        /// <summary>
        /// Declared on the interface itself, since it does not extend IDisposable.
        /// </summary>
        void Dispose();
    }
}
