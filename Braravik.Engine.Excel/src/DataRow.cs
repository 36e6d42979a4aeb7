namespace Braravik.Engine.Excel
{
    /// <summary>
    /// One piece of OCR text on a page: its text, font size and width in image pixels, where it
    /// starts and ends on the x axis (colAxis, colAxisEnd) and its foot from the page bottom on the
    /// y axis (rowAxis, the OCR's posy).
    /// </summary>
    public class DataRow
    {
        public string text;
        public double fsize;
        public double width;
        public double colAxis;
        public double colAxisEnd;
        public double rowAxis;
    }
}
