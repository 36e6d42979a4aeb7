using Braravik.Engine.Standard.Helpers;
using Braravik.Engine.Standard.Models;
using Braravik.Engine.Wrapper.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Braravik.Engine.Standard
{
    /// <summary>
    /// Holds the recognition settings. Unset fields keep their type defaults, except the languages,
    /// which fall back to English when read.
    /// </summary>
    public class Configure
    {
        private List<OcrLanguage> _ocrLanguages;
        private PdfAConformanceLevel _pdfAConformanceLevel;
        private int _imgProcessFeature;
        private List<string> _maskedWords;
        private List<string> _highlightWords;
        private int _maskedColor;
        private int _highlightColor;
        private string _highlightPath;
        private OmrSensitivity _omrSensitivity;
        private AutoCorrectLanguage _autoCorrectLanguage;
        private bool _hybrid;

        /// <summary>
        /// Working folder for page images of a client (scans are buffered there); the scan helper
        /// empties it when it starts.
        /// </summary>
        public string TempFolder { get; set; } = Path.Combine(Path.GetTempPath(), "BraravikEngine");

        /// <summary>
        /// Name of the client's template these settings were set from.
        /// </summary>
        public string NameOfTemplate { get; set; }

        /// <summary>
        /// White-transparency of the masks as the client sets it (it sets 0 with each template's masks).
        /// </summary>
        public int WhiteTransparent { get; set; }

        public Configure()
        {
            // default(OcrLanguage) is the enum's zero value. Its data file must exist, or
            // constructing this object throws.
            SetOcrLanguages(default(OcrLanguage));
            SetPdfAConformance(PdfAConformanceLevel.None);
        }

        /// <summary>
        /// Setter method for set ocr languages in Braravik engine
        /// </summary>
        /// <param name="ocrLanguages">ocrlanguages</param>
        public void SetOcrLanguages(params OcrLanguage[] ocrLanguages)
        {
            // Every language is checked before the stored list changes, so a missing file throws
            // and keeps the previous selection.
            for (int i = 0; i < ocrLanguages.Length; i++)
            {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])ocrLanguages[i].GetType().GetField(ocrLanguages[i].ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                string ocrLanguageDescription = attributes.Length > 0 ? attributes[0].Description : ocrLanguages[i].ToString();
                // The data file name comes from the enum's Description attribute when present,
                // else from the member name, plus the .ocrdata extension under BraravikOcr in the
                // application base directory.
                FileInfo ocrLanguageFileInfo = new FileInfo(AppContext.BaseDirectory + @"BraravikOcr\" + ocrLanguageDescription + @".ocrdata");
                if (!ocrLanguageFileInfo.Exists)
                {
                    throw new BraravikException("One of the languages is not supported, please install the specific language version of Braravik.");
                }
            }
            _ocrLanguages?.Clear();
            _ocrLanguages = new List<OcrLanguage>();
            _ocrLanguages.AddRange(ocrLanguages);
        }

        /// <summary>
        /// Getter method used to get the user defined ocr languages of the Braravik engine
        /// </summary>
        /// <returns></returns>
        internal string GetOcrLanguages()
        {
            string trainedDataLanguage = string.Empty;
            // An unset or empty selection is replaced by English here, which guarantees at least
            // one entry and a trailing '+' to remove.
            if (_ocrLanguages == null || _ocrLanguages.Count == 0)
            {
                _ocrLanguages = new List<OcrLanguage>() { OcrLanguage.English };
            }
            foreach (OcrLanguage language in _ocrLanguages)
            {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])language.GetType().GetField(language.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
                string ocrLanguageDescription = attributes.Length > 0 ? attributes[0].Description : language.ToString();
                trainedDataLanguage += ocrLanguageDescription + "+";
            }
            // The descriptions are joined with '+', so two languages A and B give "A+B".
            return trainedDataLanguage.Remove(trainedDataLanguage.Length - 1, 1);
        }

        /// <summary>
        /// Setter method for supported pdf conformance defined in Braravik
        /// </summary>
        /// <param name="pdfAConformanceLevel">designated pdf supported level</param>
        public void SetPdfAConformance(PdfAConformanceLevel pdfAConformanceLevel)
        {
            _pdfAConformanceLevel = pdfAConformanceLevel;
        }

        /// <summary>
        /// Getter method for designated Pdf file conformance type
        /// </summary>
        /// <returns></returns>
        public PdfAConformanceLevel GetPdfAConformance()
        {
            return _pdfAConformanceLevel;
        }

        /// <summary>
        /// Setter method for omr quality in Braravik
        /// </summary>
        /// <param name="omrSensitivity"></param>
        public void SetOmrSensitivity(OmrSensitivity omrSensitivity)
        {
            _omrSensitivity = omrSensitivity;
        }

        /// <summary>
        /// Getter method to get omr sensitivity of Braravik
        /// </summary>
        /// <returns></returns>
        public OmrSensitivity GetOmrSensitivity()
        {
            return _omrSensitivity;
        }

        /// <summary>
        /// Setter method to define contents of words to mask in the PDF with image
        /// </summary>
        /// <param name="maskedWords">words to hide in PDF</param>
        public void SetMaskedFilter(params string[] maskedWords)
        {
            _maskedWords?.Clear();
            _maskedWords = new List<string>();
            _maskedWords.AddRange(maskedWords);
        }
        /// <summary>
        /// Setter method to define contents of words to highlight in the PDF
        /// </summary>
        /// <param name="highlightWords">words to highlight in PDF</param>
        public void SetHighlightFilter(params string[] highlightWords)
        {
            _highlightWords?.Clear();
            _highlightWords = new List<string>();
            _highlightWords.AddRange(highlightWords);
        }

        /// <summary>
        /// Getter method to get masked keywords
        /// </summary>
        /// <returns></returns>
        public string GetMaskedFilters()
        {
            string maskedFilters = "";
            if (_maskedWords != null)
            {
                // The words are joined into one '|'-separated string. "a" and "b" give "a|b", and
                // no words give an empty string.
                maskedFilters = string.Join("|", _maskedWords.ToArray());
                // Each run of two backslashes in the joined string becomes three.
                maskedFilters = maskedFilters.Replace("\\\\", "\\\\\\");
            }
            return maskedFilters;
        }
        /// <summary>
        /// Getter method to get higlight keywords
        /// </summary>
        /// <returns></returns>
        public string GetHighlightFilters()
        {
            string highlightFilters = "";
            if (_highlightWords != null)
            {
                highlightFilters = string.Join("|", _highlightWords.ToArray());
                highlightFilters = highlightFilters.Replace("\\\\", "\\\\\\");
            }
            return highlightFilters;
        }
        /// <summary>
        /// Setter method to define masking color for the PDF masking
        /// </summary>
        /// <param name="maskHighlightColor">color to mask the word</param>
        public void SetMaskColor(int maskHighlightColor)
        {
            _maskedColor = maskHighlightColor;
        }

        /// <summary>
        /// Getter method to get the user defined color for masking words
        /// </summary>
        /// <returns></returns>
        public int GetMaskColor()
        {
            return _maskedColor;
        }

        /// <summary>
        /// Setter method to define highlighting color for the PDF highlighting
        /// </summary>
        /// <param name="maskHighlightColor">color to highlight the word</param>
        public void SetHighlightColor(int maskHighlightColor)
        {
            _highlightColor = maskHighlightColor;
        }

        /// <summary>
        /// Getter method to get the user defined color for highlighting words
        /// </summary>
        /// <returns></returns>
        internal int GetHighlightColor()
        {
            return _highlightColor;
        }

        internal void SetHighlightPath(string highPath)
        {
            _highlightPath = highPath;
        }

        internal string GetHighlightPath()
        {
            // Generates the highlighter image first, which may set the path read below. When none
            // is set, an empty string is returned.
            Helper.GenerateHighlighterImage(this);
            return _highlightPath ?? "";
        }

        /// <summary>
        /// Setter method to set image processing features defined in Braravik engine
        /// </summary>
        /// <param name="features">features to use in Braravik</param>
        public void SetImageProcessFeatures(params ImageProcessingFeatures[] features)
        {
            // The features are added together as flag values. For example, values 1 and 4 give 5.
            _imgProcessFeature = features.Sum(t => (int)t);
        }

        /// <summary>
        /// Getter method to get the user defined image processing features in the Braravik engine
        /// </summary>
        /// <returns></returns>
        internal int GetImageProcessFeatures()
        {
            return this._imgProcessFeature;
        }

        /// <summary>
        /// Setter method used to set the language that is to be used in auto correct the OCR words
        /// </summary>
        /// <param name="language"></param>
        public void SetAutoCorrectLanguage(AutoCorrectLanguage language)
        {
            this._autoCorrectLanguage = language;
        }

        /// <summary>
        /// Getter method used to get the language that is to be used in auto correct the OCR words
        /// </summary>
        /// <returns></returns>
        public string GetAutoCorrectLanguage()
        {
            // Returns the enum member name, which is the language name used to find the .dic file
            // and "None" to turn correction off.
            return _autoCorrectLanguage.ToString() ?? AutoCorrectLanguage.None.ToString();
        }

        /// <summary>
        /// Setter method to enable/disable hybrid mode used to process both digital & scanned contents of the PDF
        /// </summary>
        /// <param name="hybrid">Hybrid paramter value</param>
        public void SetHybrid(bool hybrid)
        {
            this._hybrid = hybrid;
        }

        /// <summary>
        /// Getter method to get the hybrid parameter value
        /// </summary>
        /// <returns></returns>
        public bool GetHybrid()
        {
            return this._hybrid;
        }
    }
}
