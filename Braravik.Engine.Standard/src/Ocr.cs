using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Braravik.Engine.Barcode.Standard;
using Braravik.Engine.Models;
using Braravik.Engine.Standard.Helpers;
using Braravik.Engine.Standard.Models;
using Braravik.Engine.Wrapper;
using Braravik.Engine.Wrapper.Models;
using NLog;

namespace Braravik.Engine.Standard
{
    /// <summary>
    /// Wraps a native OCR engine instance. Languages and results are tied to this instance, so
    /// instances are not shared across threads by design.
    /// </summary>
    public class Ocr : IDisposable
    {
        //Logging Instance
        private readonly Logger Logger = LogManager.GetCurrentClassLogger();

        //ImageProcessorManaged instance to call the dll methods
        readonly ImageProcessorManaged ImageProcessorManaged = new ImageProcessorManaged();
        /// <summary>
        /// Used only when the requested autocorrect language differs from "None".
        /// </summary>
        readonly Autocorrect Autocorrect = new Autocorrect();


        //list of bounding boxes from image
        private List<ImageBox> _imageBoxes;

        //Ocring language
        private string _language;

        //autocorrect language
        private string _autocorrlang = "None";

        //Create Blank XML if there is no OcrData
        private const string EmptyXml = "<text></text>";

        /// <summary>
        /// Constructor
        /// </summary>
        public Ocr()
        {
            Init();
        }

        /// <summary>
        /// Initialize the Nlog, ImageProcessorManaged Instance
        /// </summary>
        public void Init()
        {
            LoggerHelper.SetConfiguration();
            Logger.Trace("Initializing Image Processing");
            ImageProcessorManaged.Init();
            // The cache is cleared so that the first OCR call always sends its language to the
            // native side.
            _language = string.Empty;
        }

        #region OCR Image

        /// <summary>
        /// Ocr image to get text of an image with ocrdata with autocorrect
        /// </summary>
        /// <param name="image">Image to be OCRed </param>
        /// <param name="ocredTextXml">Output OCRed xml</param>
        /// <param name="ocredText">Output OCRed text</param>
        /// <param name="angle">Angle if orientation is true</param>
        /// <param name="isTable">IsTable is true if its table</param>
        /// <param name="ocrLanguages">Languages of the ocr</param>
        /// <param name="isXml">If its XML we would call different method</param>
        /// <param name="extractImages">This decides whether we are extracting images or not</param>
        /// <param name="isXmlByWord">Output OCRed with words</param>
        /// <param name="autoCorrectLang">Language code to get the autocorrected OCR</param>
        /// <returns>true if successful</returns>
        public bool OcrImage(BraravikImage image, out string ocredTextXml,out string ocredText, out float angle,out bool isTable, string ocrLanguages,
                             bool isXml = false, bool extractImages = false, bool isXmlByWord = false, string autoCorrectLang = "None")
        {
            Logger.Debug("Going to OCR the Image isXML: {0}", isXml);
            ocredTextXml = string.Empty;
            ocredText = string.Empty;
            try
            {
                // A 56-byte block for native timing data. It is freed only on the success path.
                var timeStamp = Marshal.AllocHGlobal(56);
                if (_language != ocrLanguages)
                {
                    var ocrLanguageString = Marshal.StringToHGlobalUni(ocrLanguages);
                    ImageProcessorManaged.SetOcrLanguage(ocrLanguageString);
                    _language = ocrLanguages;
                }

                // Autocorrection works on the XML output, so any autocorrect language other than
                // "None" forces XML mode.
                if (_autocorrlang != autoCorrectLang)
                {
                    isXml = true;
                }

                var inMgp = Marshal.AllocHGlobal(Marshal.SizeOf(image));
                Marshal.StructureToPtr(image, inMgp, false);

                // Both the XML/text output and the plain-text-only output come back as native
                // strings, which must be released with DisposeText.
                var result = (ImageProResult)ImageProcessorManaged.OcrImage(inMgp, 1, isXml, out IntPtr pOutputText, out angle,
                                                                0, timeStamp, isXmlByWord, out IntPtr po_otext_only);

                //If ocr worked the result is 0 and gives successfull
                if (result != ImageProResult.NormalReturn)
                {
                    Logger.Warn("Failed to do image processing error code: {0}", result);
                    isTable = false;
                    angle = 0;
                    ocredTextXml = isXml ? EmptyXml : string.Empty;
                    ocredText = string.Empty;
                    // A native failure is logged and returns false, with empty text, angle 0
                    // and no table.
                    return false;
                }

                // Table detection is queried only after a successful OCR, because it reads the
                // engine's last result.
                isTable = ImageProcessorManaged.FindTable();

                //Processing the output ocr xml
                ocredTextXml = Marshal.PtrToStringUni(pOutputText);
                ocredText = Marshal.PtrToStringUni(po_otext_only);
                if (string.IsNullOrWhiteSpace(ocredTextXml))
                {
                    // Blank XML is replaced by an empty root element so that XML consumers always
                    // get a parseable document.
                    ocredTextXml = isXml ? EmptyXml : string.Empty;
                }

                if (_autocorrlang != autoCorrectLang)
                {
                    // Only the XML output is corrected. The plain-text output stays as the engine
                    // returned it.
                    ocredTextXml = Autocorrect.AutoCorrectXml(ocredTextXml, autoCorrectLang);
                }

                if (extractImages)
                {
                    // This must run before the engine's text is released, because it reads image
                    // regions from the same OCR pass.
                    ExtractImages();
                }

                Marshal.FreeHGlobal(inMgp);
                Marshal.FreeHGlobal(timeStamp);
                ImageProcessorManaged.DisposeText(ref pOutputText);
                ImageProcessorManaged.DisposeText(ref po_otext_only);

            }
            catch (Exception ex)
            {
                Logger.Error("Failed to OCR pages", ex.Message);
                throw new BraravikException(ex.Message);
            }

            Logger.Debug("Sucessfully OCRed the image");

            return true;
        }

        /// <summary>
        /// Extract images from the OCR
        /// </summary>
        private void ExtractImages()
        {
            // Erase the previous boxes
            if (_imageBoxes != null)
            {
                _imageBoxes.Clear();
            }

            // When there are no images the list keeps its cleared or null state and no native
            // memory is allocated.
            int cntImages = ImageProcessorManaged.GetImageCount();
            if (cntImages == 0) return;
            _imageBoxes = new List<ImageBox>();
            var boundingBoxes = new ImageBox[cntImages];
            for (int i = 0; i < cntImages; i++)
            {
                boundingBoxes[i] = new ImageBox();
            }
            int size1 = Marshal.SizeOf(boundingBoxes[0]);
            // One contiguous unmanaged block holds cntImages structs laid out back to back, which
            // the native call fills in.
            var pboundingBoxes = Marshal.AllocHGlobal((size1 * cntImages));
            ImageProcessorManaged.GetImagesCoordinations(pboundingBoxes);

            for (int i = 0; i < cntImages; i++)
            {
                // Each struct sits at the block start plus its index times the struct size. For
                // example, with a 16-byte struct, index 2 starts at offset 32.
                var ins = new IntPtr(pboundingBoxes.ToInt64() + (i * size1));
                boundingBoxes[i] = (ImageBox)Marshal.PtrToStructure(ins, typeof(ImageBox));
            }

            foreach (var boundBox in boundingBoxes)
            {
                _imageBoxes.Add(boundBox);
            }

            Marshal.FreeHGlobal(pboundingBoxes);
        }

        /// <summary>
        /// Will return the Image Bounding Boxes
        /// </summary>
        public List<ImageBox> GetImageBoxes()
        {
            // This may be null if ExtractImages has never found any images.
            return _imageBoxes;
        }

        /// <summary>
        /// OCR image with autocorrect
        /// </summary>
        /// <param name="image">Image to be OCRed</param>
        /// <param name="ocredText">Gives ocred text for this image</param>
        /// <param name="ocrLanguages">Ocr language command: mcr, eng, urd etc</param>
        /// <param name="autoCorrtLang">autocorrection language code</param>
        /// <param name="isXml">Need to create xml</param>
        /// <returns></returns>
        public bool OcrImage(Bitmap image, out string ocredText, string ocrLanguages, string autoCorrtLang, bool isXml = false)
        {
            // Always converted to 24 bits per pixel. The converted buffer is freed after OCR.
            var img = Helper.ConvertBitmapToBraravikImage(image, ImageDepth.Bits24);
            var result = OcrImage(img, out var ocredTextXml, out var ocredTextStr, out _, out _, ocrLanguages, isXml, autoCorrectLang: autoCorrtLang);
            if (isXml)
            {
                ocredText = ocredTextXml;
            }
            else
            {
                ocredText = ocredTextStr;
            }

            Marshal.FreeHGlobal(img.ImageArray);
            return result;
        }
        /// <summary>
        /// Ocr image
        /// </summary>
        /// <param name="imagePath">Full path of the image</param>
        /// <param name="ocredText">Output OCRed text</param>
        /// <param name="ocrLanguages">Ocr language command: mcr, eng, urd etc</param>
        /// <param name="autoCorrtLang">autocorrection language code</param>
        /// <param name="isXml">Need to create xml</param>
        /// <returns></returns>
        public bool OcrImage(string imagePath, out string ocredText, string ocrLanguages, string autoCorrtLang, bool isXml = false)
        {
            ocredText = string.Empty;
            // An unsupported extension returns false with empty text, before anything is loaded.
            if (!Helper.IsSupportedDocument(imagePath))
            {
                Logger.Debug("Failed to load documents, extension not supported {0}", imagePath);
                return false;
            }

            Logger.Trace("Converting the image {0}", imagePath);
            var braravikImage = Helper.ConvertToBraravikImage(imagePath);
            var result = OcrImage(braravikImage, out var ocredTextXml, out var ocredTextStr, out _,out _, ocrLanguages, isXml,autoCorrectLang: autoCorrtLang);
            if (!isXml)
            {
                // The concatenation with the empty string initialised above means the result is
                // just the engine output.
                ocredText = ocredText + ocredTextStr;
            }
            else
            {
                ocredText = ocredText + ocredTextXml;
            }
            Marshal.FreeHGlobal(braravikImage.ImageArray);
            return result;
        }

        #endregion

        #region ZOCR Calls
        /// <summary>
        /// Zone Ocr on the image with specific zone
        /// </summary>
        /// <param name="image"></param>
        /// <param name="ocrLanguage"></param>
        /// <param name="originalWidth"></param>
        /// <param name="originalHeight"></param>
        /// <param name="ocredText"></param>
        /// <returns></returns>
        public bool ZoneOcr(BraravikImage image, string ocrLanguage, int originalWidth, int originalHeight, out string ocredText)
        {
            ocredText = string.Empty;
            // This timing block is never passed to the native call and never freed.
            var timeStamp = Marshal.AllocHGlobal(56);

            var inMgp = Marshal.AllocHGlobal(Marshal.SizeOf(image));
            Marshal.StructureToPtr(image, inMgp, false);

            if (_language != ocrLanguage)
            {
                var ocrLanguageString = Marshal.StringToHGlobalUni(ocrLanguage);
                ImageProcessorManaged.SetOcrLanguage(ocrLanguageString);
                _language = ocrLanguage;
            }

            var result = ImageProcessorManaged.ZoneOcr(inMgp, image.LWidth, image.LHeight, image.LWidthLine, image.LBitCount
                                             , originalWidth, originalHeight, out IntPtr pOutputText);

            Marshal.FreeHGlobal(inMgp);

            // A non-zero native result returns false with empty text. No output string is read or
            // released.
            if (result != 0)
                return false;

            ocredText = Marshal.PtrToStringUni(pOutputText);
            ImageProcessorManaged.DisposeText(ref pOutputText);
            return true;
        }

        /// <summary>
        /// Get Bar Code Value
        /// </summary>
        /// <param name="image">Image of the Barcode</param>
        /// <param name="value">value of the barcore from the image</param>
        /// <returns></returns>
        public bool GetBarcodeValue(Bitmap image, out string value)
        {
            try
            {
                var barcode = new Barcode.Standard.Barcode();
                // Only the decoded value (Item2) of the result tuple is returned.
                value = barcode.Decode(image).Item2;

            }
            catch (Exception ex)
            {
                // The exception message is placed in the out value and also rethrown as an
                // BraravikException.
                value = ex.Message;
                throw new BraravikException(value);
            }
            return true;
        }

        /// <summary>
        /// Dispose the object
        /// </summary>
        public void Dispose()
        {
            try
            {
                ImageProcessorManaged.Delete();
            }
            catch (Exception e)
            {
                // Only the inner exception is wrapped, and it may be null.
                throw new BraravikException("Failed to Dispose", e.InnerException);
            }
        }

        #endregion

        /// <summary>
        /// Process the Image with current settings
        /// </summary>
        /// <param name="imageSrc"></param>
        /// <param name="imgDst"></param>
        /// <param name="iFeatures"></param>
        /// <returns></returns>
        public bool ProcessImage(BraravikImage imageSrc, int iFeatures, out BraravikImage imgDst)
        {
            Logger.Debug("Calling imageprocessing function");
            var timestamp = Marshal.AllocHGlobal(8);
            var inMgp = Marshal.AllocHGlobal(Marshal.SizeOf(imageSrc));
            Marshal.StructureToPtr(imageSrc, inMgp, false);

            // The caller owns imgDst. Release it through ReleaseImage.
            var result = (ImageProResult)ImageProcessorManaged.ProcessImage(inMgp, iFeatures,
                out imgDst, timestamp);
            if (result != ImageProResult.NormalReturn)
            {
                Logger.Warn("Failed to do image processing error code: {0}", result);
                throw new BraravikException("Failed to do image processing error code: {0}", result.ToString());
            }

            Marshal.FreeHGlobal(inMgp);
            Marshal.FreeHGlobal(timestamp);
            Logger.Debug("Image processing has been done successfully processing time : {0}", timestamp);
            return true;
        }

        /// <summary>
        /// Get MICR Data
        /// </summary>
        /// <param name="image"></param>
        /// <param name="originalWidth"></param>
        /// <param name="originalHeight"></param>
        /// <param name="ocredText"></param>
        /// <returns></returns>
        public bool GetMICRData(BraravikImage image, int originalWidth, int originalHeight, out string ocredText)
        {
            ocredText = string.Empty;
            var inMgp = Marshal.AllocHGlobal(Marshal.SizeOf(image));
            Marshal.StructureToPtr(image, inMgp, false);

            //load ocr data language before ocr, pass mcr as param
            var ocrLanguageString = Marshal.StringToHGlobalUni("mcr");
            ImageProcessorManaged.SetOcrLanguage(ocrLanguageString);
            _language = "mcr";

            var result = ImageProcessorManaged.ZoneOcr(inMgp, image.LWidth, image.LHeight, image.LWidthLine, image.LBitCount
                                             , originalWidth, originalHeight, out IntPtr pOutputText);

            Marshal.FreeHGlobal(inMgp);

            if (result != 0)
                return false;

            ocredText = Marshal.PtrToStringUni(pOutputText);
            ImageProcessorManaged.DisposeText(ref pOutputText);
            return true;
        }

        /// <summary>
        /// Get Orientation angle of the Image
        /// </summary>
        /// <param name="image">Image to get the angle to</param>
        /// <param name="ocrLanguages">Ocr Language code</param>
        /// <param name="rotationAngle">Output angle rotation</param>
        /// <param name="outImage">Image after the angle rotation</param>
        public void GetOrientationAngle(BraravikImage image, string ocrLanguages, out float rotationAngle, out BraravikImage outImage)
        {
            // The output buffer is freed before the method returns, so outImage must not be relied
            // on to point into it.
            var outMgp = Marshal.AllocHGlobal(((image.LWidthLine) * image.LHeight));
            var inMgp = Marshal.AllocHGlobal(Marshal.SizeOf(image));
            Marshal.StructureToPtr(image, inMgp, false);

            ImageProcessorManaged.ImgAutoOrientation(inMgp, outMgp, out rotationAngle);
            outImage = (BraravikImage)Marshal.PtrToStructure(outMgp, typeof(BraravikImage));

            Marshal.FreeHGlobal(inMgp);
            Marshal.FreeHGlobal(outMgp);

        }
        /// <summary>
        /// Release the pointer used for storing the image array
        /// </summary>
        /// <param name="image">Image to be relaesed</param>
        public void ReleaseImage(ref BraravikImage image)
        {
            ImageProcessorManaged.DisposeImage(ref image);
        }
    }
}
