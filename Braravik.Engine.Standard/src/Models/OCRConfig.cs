/*
 * Holds five OCR switches; new instances start with XML and JPG saving on, and image processing,
 * image extraction and word XML off.
 */
namespace Braravik.Engine.Standard.Models
{
    public class OCRConfig
    {
        public bool isXml;
        public bool saveJpg;
        public bool imageProcessing;
        public bool extractImages;
        public bool isXmlByWord;

        public OCRConfig()
        {
            isXml = true;
            saveJpg = true;
            imageProcessing = false;
            extractImages = false;
            isXmlByWord = false;
        }
    }
}
