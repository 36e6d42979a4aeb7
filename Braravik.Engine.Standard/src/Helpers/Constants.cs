/*
 * Keeps shared values in one internal class: lists of accepted file extensions, single extensions,
 * log message templates, folder and file names, and numeric image settings.
 */
using System;
using System.Collections.Generic;


namespace Braravik.Engine.Standard.Helpers
{
    internal class Constants
    {
        /// <summary>
        /// Extensions here and in the lists below are lowercase with a leading dot, and
        /// List&lt;string&gt;.Contains compares case-sensitively, so an extension must be in that
        /// form to match.
        /// </summary>
        public static readonly List<string> OfficeExtensions = new List<string>
        {
            ".docx", ".doc", ".xls", ".xlsx"
        };

        public static readonly List<string> ImageExtensions = new List<string>
        {
            ".png", ".jpg", ".jpeg", ".bmp", ".tiff", ".tif"
        };

        /// <summary>
        /// Holds every entry of OfficeExtensions and ImageExtensions plus .pdf, so an extension
        /// added to either list also has to be added here.
        /// </summary>
        public static readonly List<string> SupportedFormat = new List<string>
        {
             ".bmp", ".tiff", ".tif", ".jpg", ".jpeg", ".pdf", ".png", ".docx", ".doc", ".xls", ".xlsx"
        };

        public const string PdfExtenstion = ".pdf";

        public const string PngExtension = ".png";

        /// <summary>
        /// Both .tiff and .tif are kept, and neither spelling matches the other in a string
        /// comparison.
        /// </summary>
        public const string TiffExtension = ".tiff";

        public const string TifExtension = ".tif";

        public const string JpgExtension = ".jpg";

        public const string OcrdataExtension = ".ocrdata";

        /// <summary>
        /// The message templates that follow use composite format placeholders, {0} and {1}, filled
        /// in order by the arguments passed with them.
        /// </summary>
        public const string SuccesfullGen = "Successfully generated {0}";

        /// <summary>
        /// N0 prints the number with group separators and no decimals, for example 1234567 as
        /// 1,234,567 under the en-US culture.
        /// </summary>
        public const string MemoryBefore = "Memory used before collection: {0:N0}";

        public const string MemoryAfter = "Memory used after collection: {0:N0}";

        public const string SavePageTemp = "Saved page {0} to temporary file: {1}";

        public const string OcringPage = "Ocring all the loaded {0} pages";

        public const string GenPdf = "Generating pdf: {0}";

        public const string GenSPdf = "Generating searchable pdf: {0}";

        public const string ImageintoList = "Added images to the image list";

        public const string DocumentintoList = "Added document pages to the image list";

        public const string PdfintoList = "Added Pdf pages to the image list";

        /// <summary>
        /// Needs two arguments, as does SavePageTemp; given only one, string.Format throws a
        /// FormatException.
        /// </summary>
        public const string LoadDocument = "Loading Document {0} prepend {1}";

        public const string RandomFolder = "Random folder name generated: {0}";

        public const string ImgProcessing = "Calling imageprocessing function";

        public const string ImgProcessDone = "Image processing has been done successfully processing time : {0}";

        public const string ImgAutoOrientation = "AutoRotation image";

        public const string RotateSuccess = "Successfully rotate the image angle {0}";

        public const string RotateFailed = "Failed to Auto-rotate the image";

        public const string OcrImage = "Call Ocr image function";

        public const string ZoneOcrImage = "Call Zone Ocr image function";

        public const string ZoneOmrImage = "Call Zone Omr image function";

        public const string InitializeImgProcess = "Initializing Image Processing";

        public const string OcrFlagXML = "Going to OCR the Image isXML: {0}";

        public const string OcrSuccess = "Sucessfully OCRed the image";

        public const string ConvertImg = "Converting the image";

        public const string OrientationAngle = "Call Get Orientation Angle";

        public const string CompositionTempFolder = "CompositionTempFolder";

        public const string TestRedactionFolder = "QualetoRedactionTest";

        public const string TestRedactionFile = "testRedaction.pdf";

        /// <summary>
        /// Ends with a backslash, so a file name appended directly lands inside the folder.
        /// </summary>
        public const string OcrdataFolder = "BraravikOcr\\";

        public const int OcrImageResolution = 300;

        public const int DimOne = 2550;

        public const int DimTwo = 3300;

        public const double ScaleFactorRatio = 0.0139;

        public const int ImageDivisor = 1;

        public const double ScaleFactor = 4.17;
    }

}
