/*
 * Holds text runs and images taken from a page image, and converts their pixel positions and sizes
 * into A4 page units: points, dxa via Constants.DxaPerPoint, and EMUs. Most Formulae methods
 * multiply pixels by 0.75 (72/96) to get points, then scale by a page-to-image ratio from
 * GetXRatio/GetYRatio or their Text twins. When rotate is true, the A4 width and height swap
 * roles. Results are usually rounded with RoundToSignificantDigits and returned as strings.
 * Normalizer merges text runs that sit next to each other and masks or highlights regex matches
 * one word at a time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;

namespace Braravik.Engine.Word
{
    /// <summary>
    /// One text run with its font size, width and positions; ReconstructSplitLine compares one
    /// run's XAxis with the previous run's XAxisEnd to decide whether to merge them.
    /// </summary>
    public class TextData
    {
        public string Text { get; set; }
        public double Fsize { get; set; }
        public double Width { get; set; }
        public double XAxis { get; set; }
        public double XAxisEnd { get; set; }
        public double YAxis { get; set; }
        public double YAxisStart { get; set; }
    }

    public class WordImage
    {
        public Bitmap Lbitmap { get; set; }
        public double LWidth { get; set; }
        public double LHeight { get; set; }
        public double LXcoordinate { get; set; }
        public double LYcoordinate { get; set; }

        /// <summary>
        /// Width and height come from the bitmap's pixel size; the Bitmap reference itself is
        /// stored, so disposing the caller's bitmap also affects this object.
        /// </summary>
        public void SetImage(Bitmap bmp, double x, double y)
        {
            Lbitmap = bmp;
            LWidth = bmp.Width;
            LHeight = bmp.Height;
            LXcoordinate = x;
            LYcoordinate = y;
        }
    }

    public class Formulae
    {
        /// <summary>
        /// Calculates the font size of the text box
        /// </summary>
        public string FontSizeTexBox(double fsize, double ratio)
        {
            // Example: fsize 12 and ratio 1 give ((9 + 1) * 2) = 20, returned as "20".
            double val = ((fsize * 0.75 * ratio) + 1) * 2;
            return RoundToSignificantDigits(val, 3).ToString();
        }

        /// <summary>
        /// Rough percentile conversion of image width to document width
        /// </summary>
        /// <param name="imageDimension">Number of pixels of the physical image</param>
        /// <param name="totalWidth">Useable width ofthe page totalling left and right margin</param>
        public string WidthPercent(double imageDimension, double totalWidth)
        {
            // The result is totalWidth / imageDimension, not the inverse: totalWidth 600 and image
            // 1200 give 0.5 * 1000 + 70 = "570".
            double val = (totalWidth / imageDimension * 1000) + 70;
            return RoundToSignificantDigits(val, 3).ToString();
        }

        /// <summary>
        /// Rough percentile conversion of image height to document height
        /// </summary>
        public string HeightPercent(double imageDimension, double fontSize)
        {
            double val = (fontSize / imageDimension) * 1000;
            return RoundToSignificantDigits(val, 3).ToString();
        }

        public string TextWidth(double width, double xratio)
        {
            double val = width * 0.75 * xratio;
            // The rounded value is written to the console before it is returned.
            Console.WriteLine("TextWidth: " + RoundToSignificantDigits(val, 4).ToString());
            return RoundToSignificantDigits(val, 4).ToString();
        }

        public string TextHeight(double fontSize, double xratio)
        {
            double val = fontSize * 0.75 * xratio;
            Console.WriteLine("TextHeight: " + RoundToSignificantDigits(val, 3).ToString());
            return RoundToSignificantDigits(val, 3).ToString();
        }

        public double TextXCoordinate(double xAxis, double ratio)
        {
            // A 38-pixel left offset is taken off before scaling: xAxis 138 with ratio 1 gives 100
            // * 0.75 = 75 points.
            double val = ((xAxis - 38) * 0.75) * ratio;
            return RoundToSignificantDigits(val, 3);
        }

        public double TextYCoordinate(double height, double yAxis, double ratio, bool rotate)
        {
            double val = ((height + yAxis) * 0.75) * ratio;
            // Subtracting from the page height flips the vertical axis, so the result is measured
            // from the bottom of the page. In landscape the A4 width acts as the page height.
            double pos = rotate ? Constants.A4_WIDTH_PT - val : Constants.A4_HEIGHT_PT - val;
            Console.WriteLine("ycoordinate: " + pos.ToString() + " Round: " + RoundToSignificantDigits(pos, 3).ToString() + " Trunc: " + TruncateToSignificantDigits(pos, 3).ToString());
            return RoundToSignificantDigits(pos, 3);
        }

        public double GetTextXRatio(double imageDimension, bool rotate)
        {
            double temp = imageDimension * 0.75;
            // The ratio maps image points to page points; rotate uses the A4 height as the
            // horizontal extent.
            double val = rotate ? Constants.A4_HEIGHT_PT / temp : Constants.A4_WIDTH_PT / temp;
            return RoundToSignificantDigits(val, 3);
        }

        public double GetTextYRatio(double imageDimension, bool rotate)
        {
            double temp = imageDimension * 0.75;
            double val = rotate ? Constants.A4_WIDTH_PT / temp : Constants.A4_HEIGHT_PT / temp;
            return RoundToSignificantDigits(val, 3);
        }

        public double TruncateToSignificantDigits(double d, int digits)
        {

            if (d == 0)
                return 0;

            // The scale keeps exactly `digits` digits before truncating toward zero: 1234.5 with 3
            // digits gives scale 10, truncates 123.45 to 123, and returns 1230.
            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1 - digits);
            return scale * Math.Truncate(d / scale);
        }

        public string FontSize(double fsize, double yRatio, double width, double xRatio, string xmltext)
        {
            double graphicWidth = 0;
            // The size starts from the scaled font size and shrinks in 0.5 steps until the
            // measured text fits within width * xRatio. If it never fits, the size reaches zero
            // and the Font constructor throws ArgumentException.
            double fontRatioSize = (fsize * yRatio);
            double wordWidth = (width * xRatio);

            TextRendererWidth(fontRatioSize, yRatio, xmltext, (int)width, ref graphicWidth);
            while (graphicWidth > wordWidth)
            {
                fontRatioSize = fontRatioSize - 0.5;
                TextRendererWidth(fontRatioSize, yRatio, xmltext, (int)width, ref graphicWidth);
            }

            // The fitted size is doubled before rounding, as in FontSizeTexBox.
            fontRatioSize *= 2;
            return RoundToSignificantDigits(fontRatioSize, 3).ToString();
        }

        private void TextRendererWidth(double fontRatioSize, double yRatio, string xmltext, int width, ref double graphicWidth)
        {
            // Each step measures with a fresh GDI+ font in Constants.FontType at the trial size.
            Font stringFont = new Font(Constants.FontType, (float)fontRatioSize, FontStyle.Regular);
            graphicWidth = GetWidth(stringFont, xmltext, width);
        }

        private double GetWidth(Font stringFont, string text, int oriwidth)
        {
            SizeF stringSize;
            // A Graphics object for the screen (null window handle) is used only for measuring,
            // and the using block disposes it. MeasureString wraps the text at oriwidth pixels.
            using (Graphics graf = Graphics.FromHwnd(IntPtr.Zero))
            {
                stringSize = graf.MeasureString(text, stringFont, oriwidth);
            }
            return stringSize.Width;
        }

        public string TblWidth(double width, double xratio)
        {
            double twp = width * 0.75 * xratio;
            // Adds a 5% allowance: width 100 with xratio 1 gives 75 + 3.75 = 78.75 points before
            // the dxa conversion.
            double wp = twp + (twp * 0.05);
            double val = wp * Constants.DxaPerPoint;
            return RoundToSignificantDigits(val, 4).ToString();
        }

        public int TblHeight(double fontSize, double yratio)
        {
            double hp = (fontSize * 0.75 * yratio) * Constants.DxaPerPoint;
            // The height is 1.5 times the scaled font height.
            double hpp = (hp * 0.5) + hp;
            return Convert.ToInt32(RoundToSignificantDigits(hpp, 3));
        }

        public int XCoordinate(double xAxis, double ratio)
        {
            // Unlike TextXCoordinate, this applies no 38-pixel offset and no significant-digit
            // rounding. Convert.ToInt32 rounds halves to even.
            return Convert.ToInt32(((xAxis * 0.75) * ratio) * Constants.DxaPerPoint);
        }

        public int YCoordinate(double height, double yAxis, double ratio, bool rotate)
        {
            var val = (((height + yAxis) * 0.75) * ratio) * Constants.DxaPerPoint;
            // This is the same bottom-up flip as TextYCoordinate, but in dxa, against A4_WIDTH_DXA
            // or A4_HEIGHT_DXA.
            int pos = Convert.ToInt32((rotate ? Constants.A4_WIDTH_DXA - val : Constants.A4_HEIGHT_DXA - val));
            return pos;
        }

        public double GetXRatio(double imageDimension, bool rotate)
        {
            double temp = imageDimension * 0.75;
            double val = rotate ? Constants.A4_HEIGHT_PT / temp : Constants.A4_WIDTH_PT / temp;
            return RoundToSignificantDigits(val, 3);
        }

        public double GetYRatio(double imageDimension, bool rotate)
        {
            double temp = imageDimension * 0.75;
            double val = rotate ? Constants.A4_WIDTH_PT / temp : Constants.A4_HEIGHT_PT / temp;
            return RoundToSignificantDigits(val, 3);
        }

        public double RoundToSignificantDigits(double d, int digits)
        {
            if (d == 0)
                return 0;

            // The scale puts d / scale in [0.1, 1), so Math.Round with `digits` decimals keeps
            // that many significant digits: 1234.5 gives scale 10^4, 0.12345 rounds to 0.123, and
            // the result is 1230 (subject to floating-point error). Zero is handled above because
            // Log10(0) is negative infinity.
            double scale = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1);
            return scale * Math.Round(d / scale, digits);
        }

        public long ConvertToEMUs(double pixel, double xyratio)
        {
            //1 Inch = 914400 EMU
            return (Int64)( ((pixel * xyratio) * 0.75 / Constants.PointPerInch) * Constants.EMUsPerInch );
        }

        /// <summary>
        /// The two arrays run in parallel, one start and one width per piece. Both must be
        /// non-empty, because the last element of each is read.
        /// </summary>
        public bool IsInLine(double[] posxSplit, double[] widthSplit)
        {

            double totalWidth = 0;
            for (int x = 0; x < widthSplit.Length; x++)
            {
                // Each piece gets a 15-unit gap allowance, including the last one.
                totalWidth += widthSplit[x] + 15;
            }

            double posEnd = posxSplit[posxSplit.Length - 1] + widthSplit[widthSplit.Length - 1];
            double posStart = posxSplit[0];

            // Example: starts [0, 115] and widths [100, 50] give totalWidth 180 and span 165, so
            // |165 − 180| = 15 < 200 and the pieces count as one line.
            return Math.Abs(posEnd - posStart - totalWidth) < 200;
        }

        public bool IsLandscape(int pageWidth, int pageHeight)
        {
            // A square page counts as portrait.
            return pageHeight < pageWidth;
        }
    }

    class Normalizer
    {
        /// <summary>
        /// Expects tempData2 to be empty on entry, because n starts at 0 and from then on indexes
        /// its last entry. The output entries leave XAxisEnd and YAxisStart at 0.
        /// </summary>
        public void ReconstructSplitLine(List<TextData> tempData, ref List<TextData> tempData2)
        {
            int n = 0;

            for (int x = 0; x < tempData.Count; x++)
            {
                TextData cur = tempData[x];

                if (x == 0)
                {
                    tempData2.Add(new TextData
                    {
                        Text = cur.Text,
                        Fsize = cur.Fsize,
                        Width = cur.Width,
                        XAxis = cur.XAxis,
                        YAxis = cur.YAxis
                    });
                }
                else
                {

                    TextData prev = tempData[x - 1];
                    TextData previ = tempData2[n];

                    // The test uses the end of the previous input run, not the end of the merged
                    // entry. For example, "Hel" ending at 100 followed by "lo" at 110 becomes "Hel
                    // lo", and a space is always inserted between the two texts.
                    if (Math.Abs(cur.XAxis - prev.XAxisEnd) < 30)
                    {
                        // The merged entry is removed and re-added at the end. Because it is
                        // always the last entry, index n stays correct. The merged entry keeps the
                        // first run's font size and position and sums the widths.
                        tempData2.RemoveAt(n);

                        tempData2.Add(new TextData
                        {
                            Text = previ.Text + " " + cur.Text,
                            Fsize = previ.Fsize,
                            Width = previ.Width + cur.Width,
                            XAxis = previ.XAxis,
                            YAxis = previ.YAxis
                        });
                    }
                    else
                    {
                        tempData2.Add(new TextData
                        {
                            Text = cur.Text,
                            Fsize = cur.Fsize,
                            Width = cur.Width,
                            XAxis = cur.XAxis,
                            YAxis = cur.YAxis
                        });
                        // n advances only when a new, unmerged entry is appended.
                        n++;
                    }
                }
            }
        }

        public string ReplaceSpecialChars(string xmlString)
        {
            // Only ampersands are escaped, so an existing "&lt;" becomes "&amp;lt;".
            return xmlString.Replace("&", "&amp;");
        }

        public string UnHTMLString(string s)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(s);
            // "&amp;" is decoded first, so "&amp;lt;" turns into "&lt;" and then into "<".
            sb.Replace("&amp;", "&");
            sb.Replace("&gt;", ">");
            sb.Replace("&lt;", "<");
            sb.Replace("&apos;", "\'");
            sb.Replace("&quot;", "\"");
            return sb.ToString();
        }

        public string RegexingReplace(string xmlText, string pattern, MatchEvaluator evaluator)
        {
            // The IsMatch check runs without a timeout. The Replace call below has a 0.25-second
            // limit, and its RegexMatchTimeoutException reaches the callers.
            if (Regex.IsMatch(xmlText, pattern, RegexOptions.IgnoreCase))
            {
                var tempText = Regex.Replace(xmlText, pattern, evaluator, RegexOptions.IgnoreCase, TimeSpan.FromSeconds(0.25));

                // Both texts are split on spaces only, which collapses runs of spaces into one.
                // The evaluators keep length and whitespace, so word i of the replaced text lines
                // up with word i of the original.
                string[] ptemp = tempText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string[] ttemp = xmlText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string newtext = "";

                foreach (var item in ptemp.Select((value, i) => new { i, value }))
                {
                    // A word whose characters are all one letter, such as "xxxx", is taken from
                    // the replaced text. A partly replaced word such as "IDxxxxx" is restored from
                    // the original. For "card 1234" with \d{4}, the result is "card xxxx".
                    if (IsAllCharsSame(item.value))
                    {
                        newtext = newtext + item.value + " ";
                    }
                    else
                    {
                        var index = item.i;
                        newtext = newtext + ttemp[index] + " ";
                    }
                }

                return newtext.Trim();
            }

            return xmlText;
        }

        public string MaskingXmlContent(string xmlText, string pattern)
        {
            MatchEvaluator mEvaluator = new MatchEvaluator(Xmasked);
            try
            {
                return RegexingReplace(xmlText, pattern, mEvaluator);
            }
            catch (RegexMatchTimeoutException)
            {
                return xmlText;
            }

        }

        public static string Xmasked(System.Text.RegularExpressions.Match match)
        {
            char[] m = new char[match.Value.Length];
            for (int i = 0; i < match.Value.Length; i++)
            {
                // Every non-whitespace character becomes 'x', so the length and any whitespace of
                // the match stay the same.
                if (char.IsWhiteSpace(char.Parse(match.Value.Substring(i, 1))))
                    m[i] = match.Value[i];
                else
                    m[i] = 'x';
            }
            return new string(m);
        }

        public string HighlightXmlContent(string xmlText, string pattern)
        {
            MatchEvaluator mEvaluator = new MatchEvaluator(XHighlight);

            try
            {
                return RegexingReplace(xmlText, pattern, mEvaluator);
            }
            catch (RegexMatchTimeoutException)
            {
                return xmlText;
            }

        }

        public static string XHighlight(System.Text.RegularExpressions.Match match)
        {
            char[] m = new char[match.Value.Length];
            for (int i = 0; i < match.Value.Length; i++)
            {
                // This works the same as Xmasked but uses 'y', so highlighted words pass the same
                // all-same-character test.
                if (char.IsWhiteSpace(char.Parse(match.Value.Substring(i, 1))))
                    m[i] = match.Value[i];
                else
                    m[i] = 'y';
            }
            return new string(m);
        }

        public static bool IsMaskedString(string s)
        {
            // The check is case-insensitive and looks anywhere in the string, so any ordinary word
            // containing an x also counts as masked.
            if (!s.ToLower().Contains("x"))
                return false;
            else
                return true;
        }

        public static bool IsHighlightedString(string s)
        {
            // This is case-insensitive, so any word containing 'y' or 'Y' counts as highlighted.
            if (!s.ToLower().Contains("y"))
                return false;
            else
                return true;
        }

        private bool IsAllCharsSame(string testStr)
        {
            // An empty string counts as all-same. Whitespace kept inside a match is skipped, so
            // a masked "xxxxx\txxxxxx" still counts.
            var chars = testStr.Where(ch => !char.IsWhiteSpace(ch)).ToArray();
            return chars.Length == 0 || chars.All(ch => ch == chars[0]);
        }
    }
}
