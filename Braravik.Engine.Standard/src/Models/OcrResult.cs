using System.Collections.Generic;

namespace Braravik.Engine.Standard.Models
{
    /// <summary>
    /// This Class is created to store intemediate results of each image ocred(including angle, isTable, text, xmlText, etc)
    /// </summary>
    public class OcrResult
    {
        /// <summary>
        /// Per-page OCR output. The angle is stored as a whole number of degrees.
        /// </summary>
        public int DocumentIndex;

        public int PageNo;

        public string XmlText;

        public string PureText;

        public int RotationAngle;

        public bool IsTable;

        public int Height;
        public int Width;

        /// <summary>
        /// Holds the regions found by Ocr.GetImageBoxes, which may be null.
        /// </summary>
        public List<ImageBox> ImageBoxes;
    }
}
