/*
 * Holds fixed error message texts as compile-time constants. Some are complete sentences, and
 * others are composite format strings whose numbered placeholders are filled in by string.Format.
 * Being internal, they can only be reached from within this assembly.
 */
namespace Braravik.Engine.Standard.Helpers
{
    internal class Errors
    {
        public const string UnsupportedLanguage = "One of the languages is not supported, please install the specific language version of Braravik.";
        /// <summary>
        /// The {0} slot takes a value that is supplied when the message is formatted. Messages
        /// without braces, such as the one below, are used as they stand.
        /// </summary>
        public const string FailedGenPdf = "Failed to generate Pdf {0}";
        public const string FailedGenSPdf = "Failed to generate Searchable Pdf {0}";
        public const string UnsupportedExt = "Failed to load documents, extension not supported";
        public const string UnidentifedZone = "Failed to identify Zone";
        public const string WordFailed = "Failed to generate word {0}";
        public const string ExcelFailed = "Failed to generate excel {0}";
        public const string TxtFailed = "Failed to generate Text file {0}";
        public const string DocumentNotLoaded = "No documents/images are loaded.";
        public const string OCRFailed = "Failed to OCR pages";
        public const string AutocorrectFailed = "Failed to Autocorrect text";
        public const string FailedGen = "Failed to generate {0}";
        /// <summary>
        /// Has two placeholders in order, {0} for the document and {1} for the page, so the format
        /// arguments must be passed in that order.
        /// </summary>
        public const string FailOcrPage = "Failed to OCR document {0} page {1}";
        public const string RasterizeFailed = "Failed to Rasterize page {0}";
        public const string ImageNotFound = "Failed to retrieve modified image";
        public const string ProcessErrorSaveOriginal = "There was error occur during image process. Saving original instead. ";
        public const string DisposeFailed = "Failed to Dispose";
        public const string FailedImgProcessing = "Failed to do image processing error code: {0}";
        public const string FailedToLoadDocument = "Unable to open the document: {0}";
        /// <summary>
        /// Ends with a colon and a space but has no placeholder, so any detail has to be appended
        /// after the text.
        /// </summary>
        public const string OrientationAngleFailed = "Unable to get orienation angle for the document: ";
    }
}
