/*
 * Spell-corrects OCR text held in an XML document and rebuilds the document in a flat form.
 * AutoCorrectXml reads each line element two levels under the root. It takes the line's trimmed
 * text and the raw markup of its width, fsize, posx and posy children. Every all-Latin-letter word
 * that the Hunspell word list rejects is replaced with the list's first suggestion. The collected
 * OcrData records are then written back, in order, as numbered dline elements under one text/page1
 * wrapper.
 */
using Braravik.Engine.Wrapper.Models;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using WeCantSpell.Hunspell;

namespace Braravik.Engine.Standard
{
    //Contains OCR text data
    public class OcrData
    {
        /// <summary>
        /// Holds the corrected text of one line. The other four properties hold whole element
        /// markup rather than bare values, so they can be appended to the output as they are.
        /// </summary>
        public string Text { get; set; }
        public string Fsize { get; set; }
        public string Width { get; set; }
        public string Posx { get; set; }
        public string Posy { get; set; }
    }

    public class Autocorrect
    {
        /// <summary>
        /// Logger
        /// </summary>
        private readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Substitute non-open XML elements with its corrected OCR elements
        /// </summary>
        /// <param name="wholeXml">OCR xml</param>
        /// <returns>Autocorrected xml</returns>
        public string AutoCorrectXml(string wholeXml, string autoCorrectLanguage)
        {
            //List with corrected OCR's
            List<OcrData> autocorrectedText = new List<OcrData>();

            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, external entities and DTDs named in the input are not fetched
            // during loading.
            xmlDocument.XmlResolver = null;

            // LoadXml sits outside the try block, so malformed input surfaces as an XmlException
            // rather than a BraravikException.
            xmlDocument.LoadXml(wholeXml);

            XmlNodeList xNodeList = xmlDocument.DocumentElement?.ChildNodes;

            try
            {
                string dict = "";

                // The language "None" returns the input untouched, before any dictionary is
                // opened. A null language throws here and the catch below rethrows it as
                // BraravikException.
                if (autoCorrectLanguage.Equals("None"))
                {
                    return wholeXml;
                }
                else
                {
                    // The dictionary is looked up in a Dictionary folder under the current working
                    // directory, so a language X gives Dictionary\X.dic.
                    dict = Path.Combine(Directory.GetCurrentDirectory(), "Dictionary\\" + autoCorrectLanguage + ".dic");
                }

                WordList wordList = WordList.CreateFromFiles(dict);

                // A root with no children still yields an empty list. Only a missing document
                // element ends the process, with exit code 1.
                if (xNodeList == null)
                {
                    Environment.Exit(1);
                }

                foreach (var xNode in xNodeList)
                {
                    // Each child of a root child is one line record, and its own children supply
                    // the fields. If a field name repeats, the last value wins.
                    foreach (XmlNode childNode in (XmlNode)xNode)
                    {
                        string text = "";
                        string width = "";
                        string fsize = "";
                        string posx = "";
                        string posy = "";

                        foreach (XmlNode chilsNode in childNode)
                        {
                            if (chilsNode.Name == "text")
                            {
                                text = chilsNode.InnerText.Trim();
                            }

                            if (chilsNode.Name == "width")
                            {
                                width = chilsNode.OuterXml;
                            }

                            if (chilsNode.Name == "fsize")
                            {
                                fsize = chilsNode.OuterXml;
                            }

                            if (chilsNode.Name == "posx")
                            {
                                posx = chilsNode.OuterXml;
                            }

                            if (chilsNode.Name == "posy")
                            {
                                posy = chilsNode.OuterXml;
                            }
                        }

                        // Splits on runs of whitespace. Empty text yields one empty string, which
                        // still matches the letter pattern below.
                        string[] arrData = Regex.Split(text, @"\s+");
                        StringBuilder xmlResult = new StringBuilder();
                        for (int i = 0; i < arrData.Length; i++)
                        {
                            string str = arrData[i];
                            // Only words made entirely of ASCII letters are checked, so numbers,
                            // tokens with punctuation and non-Latin words are kept as read.
                            bool isMatch = Regex.IsMatch(str, "^[A-Za-z]*$");

                            // The "None" test always passes at this point, because that case
                            // returned earlier.
                            if (!autoCorrectLanguage.Equals("None") & (isMatch))
                            {
                                bool isCorrect = wordList.Check(str);

                                IEnumerable<string> similarWords = wordList.Suggest(str);

                                // A suggestion replaces the word only when the word fails the
                                // check. Spaces are removed from the suggestion, so a two-word
                                // suggestion such as "in to" becomes "into".
                                if (similarWords.Count() != 0 && !isCorrect)
                                {
                                    str = Regex.Replace(similarWords.First(), @"\s+", "");
                                }
                            }
                            // Each word is followed by a space, and the trailing one is trimmed
                            // when the record is built.
                            xmlResult.Append(str + " ");
                        }
                        autocorrectedText.Add(new OcrData()
                        {
                            Text = xmlResult.ToString().Trim(),
                            Width = width,
                            Fsize = fsize,
                            Posx = posx,
                            Posy = posy
                        });
                    }
                }

                string strPage1 = "<text><page1>";
                string strPage2 = "</page1></text>";
                StringBuilder replacedtext = new StringBuilder();
                replacedtext.Append(strPage1);

                // Select gives zero-based indexes, so the first record becomes dline1 and the
                // second dline2. Numbering runs across all root children in document order.
                foreach (var ele in autocorrectedText.Select((value, i) => new { i, value }))
                {
                    OcrData OcrData = ele.value;

                    string result1 = "<dline" + (ele.i + 1) + ">";
                    replacedtext.Append(result1);

                    // The corrected text is inserted as raw markup, so its ampersands and angle
                    // brackets are escaped to keep the element well formed.
                    string result2 = "<text>" + HTMLString(OcrData.Text) + "</text>";
                    replacedtext.Append(result2);
                    // The stored field markup is appended verbatim. A field missing from the input
                    // adds an empty string.
                    replacedtext.Append(OcrData.Width);
                    replacedtext.Append(OcrData.Fsize);
                    replacedtext.Append(OcrData.Posx);
                    replacedtext.Append(OcrData.Posy);

                    string result3 = "</dline" + (ele.i + 1) + ">";
                    replacedtext.Append(result3);
                }

                replacedtext.Append(strPage2);
                return replacedtext.ToString();
            }
            catch (Exception e)
            {
                // The logger gets only the message, and the exception is rethrown as
                // BraravikException carrying that same message.
                Logger.Error("Failed to Autocorrect text", e.Message);
                throw new BraravikException(e.Message);
            }
        }

        /// <summary>
        /// Escapes only '&amp;', '&gt;' and '&lt;'. Other characters are left as they
        /// are.
        /// </summary>
        private string HTMLString(string s)
        {
            StringBuilder sb = new StringBuilder(s);
            sb.Replace("&", "&amp;");
            sb.Replace(">", "&gt;");
            sb.Replace("<", "&lt;");
            return sb.ToString();
        }
    }
}
