/*
 * Adds async reading of one page as a GDI+ Bitmap to the shared read contract.
 */
using System.Drawing;
using System.Threading.Tasks;

namespace ZallaLor.Ui.Common.Virtualization.Providers.Interfaces
{
    public interface IBitmapImageReadProvider : IImageReadProviderBase
    {
        Task<Bitmap> GetBitmapImageAsync(int pageNumber, bool isSaveComposition = false);
    }
}
