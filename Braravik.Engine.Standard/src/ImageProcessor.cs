using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Braravik.Engine.Models;
using Braravik.Engine.Standard.Helpers;
using Braravik.Engine.Standard.Models;
using Braravik.Engine.Wrapper;
using Braravik.Engine.Wrapper.Models;
using NLog;

namespace Braravik.Engine.Standard
{
// ReSharper disable once InconsistentNaming
    public partial class ImageProcessor : IDisposable
    {
        /// <summary>
        /// Holds the image the native calls read. Every public operation uses whatever was last set
        /// here, by a constructor or by SetImage.
        /// </summary>
        private BraravikImage _image;
        private readonly bool _isZone;
        /// <summary>
        /// True only when this instance built the pixel buffer from a Bitmap, Image or file path.
        /// Only then does Dispose free it.
        /// </summary>
        private bool _isLocalImage;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Native wrapper owned by this instance. It is set up in the constructor and released in
        /// Dispose.
        /// </summary>
        readonly ImageProcessorManaged ImageProcessorManaged = new ImageProcessorManaged();

        /// <summary>
        /// Configure Parameters
        /// </summary>
        public Configure Config = new Configure();

        /// <summary>
        /// Initialize the Instance
        /// </summary>
        /// <param name="isZone"></param>
        public ImageProcessor(bool isZone = false)
        {
            // Logging must be configured before any other step so that the Init call below can be
            // logged.
            LoggerHelper.SetConfiguration();
            _isZone = isZone;
            ImageProcessorManaged.Init();
        }

        /// <summary>
        /// Initialize the instance
        /// </summary>
        /// <param name="image"></param>
        /// <param name="isZone"></param>
        public ImageProcessor(BraravikImage image, bool isZone = false) : this(isZone)
        {
            _image = image;
        }

        /// <summary>
        /// Initialize with Bitmap
        /// </summary>
        /// <param name="imgBitmap"></param>
        /// <param name="isZone"></param>
        public ImageProcessor(Bitmap imgBitmap, bool isZone = false) : this(isZone)
        {
            // The Bitmap is always converted to 24 bits per pixel, whatever depth it had.
            _image = Helper.ConvertBitmapToBraravikImage(imgBitmap, ImageDepth.Bits24);
            _isLocalImage = true;
        }

        /// <summary>
        /// Initialize with local file path
        /// </summary>
        /// <param name="imgPath"></param>
        /// <param name="isZone"></param>
        public ImageProcessor(string imgPath, bool isZone = false) : this(isZone)
        {
            _image = Helper.ConvertToBraravikImage(imgPath);
            _isLocalImage = true;
        }

        /// <summary>
        /// Initialize with Image
        /// </summary>
        /// <param name="image"></param>
        /// <param name="isZone"></param>
        public ImageProcessor(Image image, bool isZone = false) : this(isZone)
        {
            _image = Helper.ConvertToBraravikImage(image);
            _isLocalImage = true;
        }

        /// <summary>
        /// Do Image Processing
        /// </summary>
        /// <param name="image"></param>
        /// <param name="sumImageProcessingFeatures"></param>
        /// <returns></returns>
        public bool DoImageProcessing(out Bitmap image, int sumImageProcessingFeatures)
        {

            Logger.Debug("Calling imageprocessing function");
            // Eight bytes of unmanaged memory that the native call fills with the processing time.
            // This method never frees it.
            var timestamp = Marshal.AllocHGlobal(8);
            // The native side takes the image header as a pointer, so the struct is marshalled
            // into unmanaged memory first.
            var inMgp = Marshal.AllocHGlobal(Marshal.SizeOf(_image));
            Marshal.StructureToPtr(_image, inMgp, false);

            BraravikImage outImage;
            // The features argument is a sum of ImageProcessingFeatures values passed in a single
            // call.
            var result = (ImageProResult)ImageProcessorManaged.ProcessImage(inMgp, sumImageProcessingFeatures,
                out outImage, timestamp);
            // The header copy is freed before the result check, so a failure does not leak it.
            Marshal.FreeHGlobal(inMgp);
            if (result != ImageProResult.NormalReturn)
            {
                image = null;
                Logger.Warn("Failed to do image processing error code: {0}", result);
                throw new BraravikException("Failed to do image processing error code: {0}", result.ToString());
            }
            // The returned Bitmap is built from the native output buffer, with the width, height
            // and bit count that buffer reports.
            image = Helper.GetBitmapFromPtr(outImage.ImageArray, outImage.LWidth, outImage.LHeight, outImage.LBitCount);
            Logger.Debug("Image processing has been done successfully processing time : {0}", timestamp);
            return true;

        }

        /// <summary>
        ///  Do Image Processing
        /// </summary>
        /// <param name="image"></param>
        /// <param name="feature"></param>
        /// <returns></returns>
        public bool DoImageProcessing(out Bitmap image, ImageProcessingFeatures feature)
        {
            // This Ocr instance is created and initialised but is not used by either branch below.
            var ocr = new Ocr();
            ocr.Init();
            Logger.Debug("Calling imageprocessing function");
            // Orientation is handled on its own because it goes through AutoOrientation and not
            // through the feature-sum call.
            if (feature != ImageProcessingFeatures.Orientation)
                return DoImageProcessing(out image, (int)feature);

            BraravikImage outImage;
            float angle;
            AutoOrientation(out outImage, out angle);

            image = Helper.GetBitmapFromPtr(outImage.ImageArray, outImage.LWidth, outImage.LHeight, outImage.LBitCount);
            // Other than an 8-bit bitmap, which reads the rotated buffer itself, the bitmap is a
            // copy, so the buffer that AutoOrientation allocated is freed here.
            if (outImage.LBitCount != 8)
                Marshal.FreeHGlobal(outImage.ImageArray);
            return true;
        }

        /// <summary>
        /// Process Image 
        /// </summary>
        /// <param name="imgRes"></param>
        /// <returns></returns>
        public bool ProcessImage(out BraravikImage imgRes)
        {

            Logger.Debug("Calling imageprocessing function");
            var timestamp = Marshal.AllocHGlobal(8);
            var inMgp = Marshal.AllocHGlobal(Marshal.SizeOf(_image));
            Marshal.StructureToPtr(_image, inMgp, false);

            BraravikImage outImage;
            var result = (ImageProResult)ImageProcessorManaged.ProcessImage(inMgp, Config.GetImageProcessFeatures(),
                out outImage, timestamp);
            // The output is assigned before the result check, so callers see whatever the native
            // side returned even when an exception follows.
            imgRes = outImage;
            if (result != ImageProResult.NormalReturn)
            {
                Logger.Warn("Failed to do image processing error code: {0}", result);
                throw new BraravikException("Failed to do image processing error code: {0}", result.ToString());
            }
            // On failure the exception is thrown before this line, so the header copy is freed
            // only on success.
            Marshal.FreeHGlobal(inMgp);
            Logger.Debug("Image processing has been done successfully processing time : {0}", timestamp);
            return true;

        }

        /// <summary>
        /// Orientation Action of Image
        /// </summary>
        /// <param name="rotatedImage"></param>
        /// <param name="rotationAngle"></param>
        /// <returns></returns>
        public bool AutoOrientation(out BraravikImage rotatedImage, out float rotationAngle)
        {
            Logger.Trace("AutoRotation image");

            // The output buffer is sized for the larger of the source layout and the layout after a
            // 90 degree rotation, where width and height swap and the stride is padded again.
            var outImage = Marshal.AllocHGlobal(Math.Max(_image.LWidthLine * _image.LHeight,
                Helper.GetLineWidth(_image.LHeight, _image.LBitCount) * _image.LWidth));

            int rotatedWidth;
            int rotatedHeight;
            int rotatedWidthline;

            var result = ImageProcessorManaged.ImgAutoOrientation(_image.ImageArray,
                _image.LWidth, _image.LHeight,
                _image.LWidthLine, _image.LBitCount,
                Config.GetOcrLanguages(), outImage, out rotatedWidth,
                out rotatedHeight, out rotatedWidthline, out rotationAngle);

            // The caller owns the outImage buffer. It is allocated here and never freed by this
            // class.
            rotatedImage = new BraravikImage
            {
                ImageArray = outImage,
                LBitCount = _image.LBitCount,
                LWidth = rotatedWidth,
                LHeight = rotatedHeight,
                LWidthLine = rotatedWidthline
            };
            if (result == 0)
                Logger.Debug("Successfully rotate the image angle {0}", rotationAngle);
            else
            {
                Logger.Warn("Failed to Auto-rotate the image");
            }
            // Zero from the native side means success. A non-zero value is logged and returned as
            // false, never thrown.
            return result == 0;
        }

        /// <summary>
        /// Do Ocr of Image
        /// </summary>
        /// <param name="text"></param>
        /// <param name="isXml"></param>
        /// <returns></returns>
        public bool OcrImage(out string text, bool isXml = false)
        {
            var ocr = new Ocr();
            // Full-page OCR runs only when this is not a zone processor. Zone instances get an
            // empty string and false.
            if (!_isZone)
            {
                string ocredTextXml;
                string ocredText;
                float angle;
                bool isTable;
                // Image extraction and per-word XML are always off here. Autocorrection follows
                // the Config setting.
                var ocrImage = ocr.OcrImage(_image,out ocredTextXml, out ocredText, out angle, out isTable, Config.GetOcrLanguages(),
                    isXml, false, false, Config.GetAutoCorrectLanguage());
                if (!isXml)
                {
                    text = ocredText;
                    return ocrImage;
                }
                text = ocredTextXml;
                return ocrImage;
            }

            Logger.Trace("Call Ocr image function");

            text = string.Empty;
            return false;
        }

        /// <summary>
        /// Do Zone Ocr of Image
        /// </summary>
        /// <param name="text"></param>
        /// <param name="originalWidth"></param>
        /// <param name="originalHeight"></param>
        /// <returns></returns>
        public bool ZoneOcrImage(out string text, int originalWidth, int originalHeight)
        {
            Logger.Trace("Call Zone Ocr image function");
            var ocr = new Ocr();
            var ocrImage = ocr.ZoneOcr(_image, Config.GetOcrLanguages(), originalWidth, originalHeight, out text);
            return ocrImage;
        }

        /// <summary>
        /// Zone Omr with image
        /// </summary>
        /// <returns></returns>
        public bool ZoneOmrImage()
        {
            Logger.Trace("Call Zone Omr image function");

            // Create copy of aligned image to retain same orientation when zoneOmr is called
            var oImage = new byte[Helper.GetLineWidth(_image.LWidth, _image.LBitCount) * _image.LHeight];
            // The copy length uses the padded line width times the height. For example, 10 px wide
            // at 24 bits gives a 32-byte stride, so 32 × height bytes are copied.
            Marshal.Copy(_image.ImageArray, oImage, 0,
                Helper.GetLineWidth(_image.LWidth, _image.LBitCount) * _image.LHeight);

            // A bitmap file header is prepended so that System.Drawing can decode the raw pixels
            // from a stream.
            using (var ms = new MemoryStream(Helper.AddBitmapHeader(oImage, _image.LWidth, _image.LHeight, _image.LBitCount)))
            using (var img = new Bitmap(ms))
            {
                var omr = new Omr();
                // The result is true only when exactly one mark is found (see Omr.DoOmr).
                var result = omr.DoOmr(img, Config.GetOmrSensitivity());
                return result;
            }
        }

        /// <summary>
        /// Dispose the Instance
        /// </summary>
        public void Dispose()
        {
            Logger.Trace("Memory used before collection: {0:N0}", GC.GetTotalMemory(false));

            // The image is freed before the native wrapper is deleted. A caller-supplied
            // BraravikImage is left alone (see DeleteImage).
            DeleteImage(_image);

            ImageProcessorManaged.Delete();
            // Collecting twice lets objects with finalizers that survived the first pass be
            // reclaimed in the second.
            GC.Collect();
            GC.Collect();
            Logger.Trace("Memory used after collection: {0:N0}", GC.GetTotalMemory(false));
        }

        /// <summary>
        /// Delete the image 
        /// </summary>
        /// <param name="image"></param>
        private void DeleteImage(BraravikImage image)
        {
            if (!_isLocalImage) return;
            Marshal.FreeHGlobal(image.ImageArray);
        }

        /// <summary>
        /// Set a new image
        /// </summary>
        /// <param name="image"></param>
        public void SetImage(BraravikImage image)
        {
            // A locally built previous image is freed here, and the new image stays owned by the
            // caller.
            if (_isLocalImage && image.ImageArray != _image.ImageArray)
            {
                DeleteImage(_image);
                _isLocalImage = false;
            }
            _image = image;
        }

        /// <summary>
        /// Get MICR Data
        /// </summary>
        /// <param name="text"></param>
        /// <param name="originalWidth"></param>
        /// <param name="originalHeight"></param>
        /// <returns></returns>
        public bool GetMICR(out string text, int originalWidth, int originalHeight)
        {
            Logger.Trace("Call Zone Ocr image function");
            var ocr = new Ocr();
            // MICR reading always switches the OCR language to "mcr", whatever Config says.
            var ocrImage = ocr.GetMICRData(_image, originalWidth, originalHeight, out text);
            return ocrImage;
        }
    }
}
