/*
 * Static helpers for an Excel export: an output folder created on assignment, file and subfolder
 * lookups, pixel and column-letter conversions, and the mapping of a page coordinate onto a grid
 * of row and column bands sized by page orientation. ReconstructSplitLine joins text fragments
 * lying side by side into one row. The instance methods mask or highlight regex matches word by
 * word. Xmasked or XHighlight rewrites each match, RegexingReplace rebuilds the text from the two
 * word lists, and a match timeout returns the input instead. OutputDir must be set before
 * GetDirectoryInfo, which reads the same shared field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace Braravik.Engine.Excel
{
    public class Utils
    {
        /// <summary>
        /// Shared by every caller in the process and assigned only through OutputDir.
        /// </summary>
        private static DirectoryInfo _outputDir = null;
        public const int SpaceBetweenParagraphPx = 15;
        public const double DefaultExcelColumnWidthIn = 8.43;
        /// <summary>
        /// Portrait pages (width &lt; height) are split into 24 column bands and 104 row bands, and
        /// landscape pages into 33 and 77. GetRowAndColumn picks the pair.
        /// </summary>
        public const int PortraitColumn = 24;
        public const int PortraitRow = 104;
        public const int LandscapeColumn = 33;
        public const int LandscapeRow = 77;
        public const int MaxFontSize = 72;
        public const int SpaceBetweenWordsPx = 15;
        public const double FontSizeAgainstCellHeightRatio = 0.8;
        public const int ColumnWidthPx = 64;
        public const int RowHeightPx = 17;
        public static DirectoryInfo OutputDir
        {
            get
            {
                return _outputDir;
            }
            set
            {
                // The value must not be null, because the Exists check dereferences it. The folder
                // is created here so that later lookups under it can assume it exists.
                _outputDir = value;
                if (!_outputDir.Exists) _outputDir.Create();
            }
        }

        /// <summary>
        /// The path is used as given. With deleteIfExists left true, any file already there is
        /// removed, so the caller gets a fresh target.
        /// </summary>
        public static FileInfo GetFileInfo(string file, bool deleteIfExists = true)
        {
            var fi = new FileInfo(file);

            if (deleteIfExists && fi.Exists)
                fi.Delete();

            return fi;
        }

        public static FileInfo GetFileInfo(DirectoryInfo altOutputDir, string file, bool deleteIfExists = true)
        {
            // The name is appended to altOutputDir rather than to OutputDir, joined with the
            // platform separator.
            var fi = new FileInfo(altOutputDir.FullName + Path.DirectorySeparatorChar + file);
            if (deleteIfExists && fi.Exists)
                fi.Delete();

            return fi;
        }

        internal static DirectoryInfo GetDirectoryInfo(string directory)
        {
            // Resolves under OutputDir, which must be set first, and creates the subfolder if it
            // is absent.
            var fi = new DirectoryInfo(_outputDir.FullName + Path.DirectorySeparatorChar + directory);
            if (!fi.Exists)
                fi.Create();
            return fi;
        }

        /// <summary>
        /// The factor 9525 follows from 914400 EMUs per inch at 96 pixels per inch, so a 64 px
        /// column is 609600 EMUs.
        /// </summary>
        public static int Pixel2EMU(int pixels) => pixels * 9525;

        /// <summary>
        /// Returns the last tail_length characters, or the whole string when it is no longer than
        /// that. For example, GetLast("Sheet12", 2) gives "12".
        /// </summary>
        public static string GetLast(string source, int tail_length)
        {
            if (tail_length >= source.Length)
                return source;
            return source.Substring(source.Length - tail_length);
        }

        public static string ExcelColumnFromNumber(int column)
        {
            string columnString = "";
            decimal columnNumber = column;
            // This is bijective base 26 with A=1 to Z=26, so there is no zero digit. For 28, (27 %
            // 26) = 1 gives 'B', then (28-2)/26 = 1 gives 'A', so the result is "AB". Zero or
            // negative input returns an empty string.
            while (columnNumber > 0)
            {
                decimal currentLetterNumber = (columnNumber - 1) % 26;
                char currentLetter = (char)(currentLetterNumber + 65);
                columnString = currentLetter + columnString;
                columnNumber = (columnNumber - (currentLetterNumber + 1)) / 26;
            }
            return columnString;
        }
        public static int ColumnNameToIndex(string name)
        {
            // The inverse of ExcelColumnFromNumber: "AB" gives 2*1 + 1*26 = 28. Characters are not
            // checked to be letters, and an empty name gives 0.
            string letter = name.ToUpper();
            int idx = 0;
            for (int i = letter.Length - 1, mul = 1; i >= 0; i--, mul *= 26)
            {
                idx += ((letter[i] - 'A' + 1) * mul);
            }
            return idx;
        }

        /// <summary>
        /// Maps a point to grid indexes and writes them to row and col. The caller's value survives
        /// for an axis whose nearest grid line is 0.
        /// </summary>
        public static void GetRowAndColumn(double xCoordinate, double yCoordinate, int pageWidth, int pageHeight, ref int row, ref int col)
        {
            List<int> xAxis = new List<int>(); // get the x-axis coordinate
            List<int> yAxis = new List<int>(); // get the y-axis coordinate
            int columnDenom, rowDenom;

            // A square page counts as landscape, because the test is strict.
            columnDenom = pageWidth < pageHeight ? PortraitColumn : LandscapeColumn;
            rowDenom = pageWidth < pageHeight ? PortraitRow : LandscapeRow;

            PopulateAxisList(pageWidth, columnDenom, ref xAxis);
            PopulateAxisList(pageHeight, rowDenom, ref yAxis);

            xAxis.Sort();
            yAxis.Reverse();

            GetAxesCell(xAxis, xCoordinate, ref col);
            var yCo = pageHeight - yCoordinate;
            GetAxesCell(yAxis, yCo, ref row);
        }

        public static void PopulateAxisList(int size, int denom, ref List<int> lineList)
        {
            // Integer division makes the step a whole number. For 612/24 = 25 the list is 0, 25,
            // ..., 625: denom+2 entries, the last one past 612.
            var diff = (size / denom);
            var max = 0;
            lineList.Add(0);
            for (var u = 0; u <= denom; u++)
            {
                lineList.Add(max += diff);
            }
        }


        public static void GetAxesCell(List<int> lineSplit, double checkValue, ref int cellNo)
        {
            // Finds the line nearest checkValue, with ties going to the later element. It then
            // sets cellNo to the j whose pair has that line as its larger end. That is the line's
            // index in an ascending list and its index + 1 in a descending one. The aggregate is
            // recomputed on every step.
            for (int j = 1; j <= lineSplit.Count; j++)
            {
                if (j < lineSplit.Count)
                {
                    double checkPre = lineSplit.ElementAtOrDefault(j - 1);
                    double checkPost = lineSplit.ElementAtOrDefault(j);
                    if (lineSplit.Aggregate((x, y) => Math.Abs(x - checkValue) < Math.Abs(y - checkValue) ? x : y) == Math.Max(checkPre, checkPost))
                    {
                        cellNo = j;
                    }
                    else if (checkValue > lineSplit.Max())
                    {
                        // When checkValue is past the largest line, this branch runs on every step
                        // whose pair does not hold the nearest line. Later steps overwrite cellNo,
                        // so the final step decides. When the nearest line is 0, no step matches
                        // and cellNo is left unchanged.
                        cellNo = j + 1;
                    }
                }
            }
        }
        /// <summary>
        /// Merges a fragment into the previous output row when it starts within 30 units, on either
        /// side, of where the previous input fragment ended. If that fragment ends at 100, a next
        /// start of 120 is joined with a space, while 130 starts a new row. A merged row keeps the
        /// first fragment's fsize, colAxis and rowAxis, sums the widths and takes the newer
        /// colAxisEnd. rowAxis is not compared, and empty input adds nothing.
        /// </summary>
        public static void ReconstructSplitLine(List<DataRow> tempData, ref List<DataRow> tempData2)
        {
            // Index of the latest output row. This holds only if tempData2 starts empty.
            var j = 0;

            for (int i = 0; i < tempData.Count; i++)
            {
                var tmpData = tempData[i];
                if (i == 0)
                {

                    tempData2.Add(new DataRow
                    {
                        text = tmpData.text,
                        fsize = tmpData.fsize,
                        width = tmpData.width,
                        colAxis = tmpData.colAxis,
                        colAxisEnd = tmpData.colAxisEnd,
                        rowAxis = tmpData.rowAxis
                    });
                }
                else
                {
                    var prevTmpData = tempData[i - 1];
                    var temp2Data = tempData2[j];
                    if (Math.Abs(tmpData.colAxis - (prevTmpData.colAxisEnd)) < 30)
                    {
                        // Removing at j and then appending replaces the last output row, because j
                        // is its index.
                        tempData2.RemoveAt(j);
                        tempData2.Add(new DataRow
                        {
                            text = temp2Data.text + " " + tmpData.text,
                            fsize = temp2Data.fsize,
                            width = temp2Data.width + tmpData.width,
                            colAxis = temp2Data.colAxis,
                            colAxisEnd = tmpData.colAxisEnd,
                            rowAxis = temp2Data.rowAxis
                        });
                    }
                    else
                    {
                        tempData2.Add(new DataRow
                        {
                            text = tmpData.text,
                            fsize = tmpData.fsize,
                            width = tmpData.width,
                            colAxis = tmpData.colAxis,
                            colAxisEnd = tmpData.colAxisEnd,
                            rowAxis = tmpData.rowAxis
                        });
                        j++;
                    }
                }
            }
        }

        public string RegexingReplace(string xmlText, string pattern, MatchEvaluator evaluator)
        {

            // Without a match, the input comes back with its spacing untouched. Otherwise the
            // result has single spaces between words, so runs of spaces collapse.
            if (Regex.IsMatch(xmlText, pattern, RegexOptions.IgnoreCase))
            {
                // Only Replace carries the 0.25 s limit. A RegexMatchTimeoutException propagates
                // to the public callers, which return the input.
                var txt = Regex.Replace(xmlText, pattern, evaluator, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(0.25)).Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                var sepTxt = xmlText.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
                var strRes = "";
                // Words of the replaced text and of the original are paired by position. A word
                // made of one repeated character, such as a fully masked one, is taken from the
                // replaced text; every other word comes from the original. The replacement keeps
                // each whitespace character, so both texts split into the same number of words.
                foreach (var (i, value) in txt.Select((value, i) => (i, value)))
                {
                    if (IsAllCharsSame(value))
                    {
                        strRes = strRes + value + " ";
                    }
                    else
                    {
                        strRes = strRes + sepTxt[i] + " ";
                    }
                }
                return strRes.Trim();
            }
            return xmlText;
        }

        private static Random randomName = new Random();
        /// <summary>
        /// Draws uppercase letters and digits from one shared Random. A length of 0 gives an empty
        /// string.
        /// </summary>
        public static string RandomString(int length)
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Repeat(chars, length)
              .Select(s => s[randomName.Next(s.Length)]).ToArray());
        }

        public string MaskingXmlContent(string xmlText, string pattern)
        {
            // On a regex timeout the text is returned unmasked.
            var evaluator = new MatchEvaluator(Xmasked);
            try
            {
                return RegexingReplace(xmlText, pattern, evaluator);
            }
            catch (RegexMatchTimeoutException)
            {
                return xmlText;
            }
        }

        public string HighlightXmlContent(string xmlText, string pattern)
        {
            // Works like MaskingXmlContent, but matches become runs of 'y'.
            var evaluator = new MatchEvaluator(XHighlight);
            try
            {
                return RegexingReplace(xmlText, pattern, evaluator);
            }
            catch (RegexMatchTimeoutException)
            {
                return xmlText;
            }
        }

        /// <summary>
        /// Replaces each non-whitespace character with 'x' and keeps whitespace in place. The
        /// result therefore has the same length and word breaks as the match, which RegexingReplace
        /// relies on to pair words.
        /// </summary>
        public static string Xmasked(Match match)
        {
            var myresult = new char[match.Value.Length];
            for (int i = 0; i < match.Value.Length; i++)
            {
                if (char.IsWhiteSpace(char.Parse(match.Value.Substring(i, 1))))
                {
                    myresult[i] = match.Value[i];
                }
                else
                {
                    myresult[i] = 'x';
                }
            }
            return new string(myresult);
        }

        /// <summary>
        /// Follows the same rule as Xmasked, using 'y'.
        /// </summary>
        public static string XHighlight(Match match)
        {
            var myresult = new char[match.Value.Length];
            for (int i = 0; i < match.Value.Length; i++)
            {
                if (char.IsWhiteSpace(char.Parse(match.Value.Substring(i, 1))))
                {
                    myresult[i] = match.Value[i];
                }
                else
                {
                    myresult[i] = 'y';
                }
            }
            return new string(myresult);
        }

        /// <summary>
        /// True when s contains x in either case anywhere, so "Box" returns true as well as "xxxx".
        /// </summary>
        public static bool IsMaskedString(string s)
        {
            if (!s.ToLower().Contains("x"))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// The same test for y, so "Yes" also returns true.
        /// </summary>
        public static bool IsHighlightedString(string s)
        {
            if (!s.ToLower().Contains("y"))
            {
                return false;
            }
            return true;
        }

        private bool IsAllCharsSame(string testStr)
        {
            // An empty string counts as all the same. Whitespace kept inside a match is skipped,
            // so a masked "xxxxx\txxxxxx" still counts.
            var chars = testStr.Where(ch => !char.IsWhiteSpace(ch)).ToArray();
            return chars.Length == 0 || chars.All(ch => ch == chars[0]);
        }

        /// <summary>
        /// Decodes the five predefined XML entities. Numeric references such as "&amp;#38;" stay as
        /// they are.
        /// </summary>
        public string UnHTMLString(string s)
        {
            var returnString = new StringBuilder(s);
            // "&amp;" is decoded first, so "&amp;lt;" becomes "<" rather than "&lt;".
            returnString.Replace("&amp;", "&");
            returnString.Replace("&gt;", ">");
            returnString.Replace("&lt;", "<");
            returnString.Replace("&apos;", "'");
            returnString.Replace("&quot;", "\"");
            return returnString.ToString();
        }
    }
    /// <summary>
    /// Page size plus the bounds of the images on it. XlImageBoxes is null in a default value of
    /// this struct.
    /// </summary>
    public struct PageDetailsWithImages
    {
        public int Height;
        public int Width;
        public List<XlImageBox> XlImageBoxes;
    }
    /// <summary>
    /// A rectangle given by its minimum and maximum X and Y.
    /// </summary>
    public struct XlImageBox
    {
        public int MinX;
        public int MaxX;
        public int MinY;
        public int MaxY;
    }

}
