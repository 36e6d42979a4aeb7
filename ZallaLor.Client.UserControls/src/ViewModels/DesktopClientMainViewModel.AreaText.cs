using System.Drawing;
using System.Threading.Tasks;
using Braravik.Engine.Standard;

namespace ZallaLor.Client.UserControls.ViewModels
{
    // The readers GetSelectedAreaTextAsync (.AsyncLoading) runs: the barcode of the whole page or of the marked area, or the
    // text of the marked area, through the engine's Ocr; each sets CompletionResult and, when read, TextResult.
    public partial class DesktopClientMainViewModel
    {
        private sealed class ImageContext
        {
            public object Owner;
            public Bitmap image;
        }

        private abstract class AreaReader
        {
            public ImageContext Context;
            public Bitmap Bitmap;
            public TaskCompletionSource<string> TextResult;
            public TaskCompletionSource<bool> CompletionResult;

            protected void Read(Bitmap image, bool barcode)
            {
                var ocr = new Ocr();
                string text;
                // The engine reads in English unless it was told otherwise for a document.
                bool read = barcode ? ocr.GetBarcodeValue(image, out text) : ocr.OcrImage(image, out text, "English", _configure.GetAutoCorrectLanguage());
                TextResult.TrySetResult(text ?? string.Empty);
                CompletionResult.TrySetResult(read);
            }
        }

        private sealed class BarcodeContext : AreaReader
        {
            public void ExtractText() => Read(Context.image, true);
        }

        private sealed class CropContext : AreaReader
        {
            public void ExtractTextFromBitmap() => Read(Bitmap, true);
        }

        private sealed class ImageProcessingWorker : AreaReader
        {
            public void ProcessImage() => Read(Bitmap, false);
        }
    }
}
