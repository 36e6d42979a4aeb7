using System.Drawing;
using Braravik.Engine.Standard.Models;

namespace Braravik.Engine.Standard
{
    /// <summary>
    /// The names the desktop client (ZallaLor.Client.UserControls) and the page providers (ZallaLor.Ui.Common) call, on DoImageProcessing.
    /// </summary>
    public partial class ImageProcessor
    {
        /// <summary>
        /// With disposeOriginal false the engine works on a copy, so the caller's bitmap stays usable.
        /// </summary>
        public ImageProcessor(Bitmap imgBitmap, bool disposeOriginal, bool isZone = false)
            : this(disposeOriginal ? imgBitmap : (Bitmap) imgBitmap.Clone(), isZone)
        {
        }

        public bool Process(ref Bitmap image, ImageProcessingFeatures features)
        {
            var done = DoImageProcessing(out var processed, features);
            image = processed;
            return done;
        }

        /// <summary>
        /// features is a sum of ImageProcessingFeatures values; Orientation alone goes through
        /// AutoOrientation.
        /// </summary>
        public bool TransformImage(out Bitmap image, int features) => DoImageProcessing(out image, (ImageProcessingFeatures) features);
    }
}
