// Stand-in for GemBox.Spreadsheet (a document renderer, not served). Plain: SetLicense keeps the key it
// is given and checks nothing; Load opens the file (so a missing or locked file fails as it would) and
// the paginator gives one page for the selection, which Save writes as a blank white A4 page at 96 dpi
// (PNG bytes: libgdiplus reads no resolution back from a BMP).
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace GemBox.Spreadsheet
{
    public static class SpreadsheetInfo
    {
        internal static string LicenseKey;

        public static void SetLicense(string serialKey) => LicenseKey = serialKey;
    }

    public abstract class LoadOptions
    {
        public string Password { get; set; }
    }

    public class XlsLoadOptions : LoadOptions
    {
    }

    public class XlsxLoadOptions : LoadOptions
    {
    }

    public enum SelectionType
    {
        EntireFile,
        ActiveSheet
    }

    public class PaginatorOptions
    {
        public SelectionType SelectionType { get; set; }
    }

    public class ExcelFile
    {
        public static ExcelFile Load(string path, LoadOptions options)
        {
            File.OpenRead(path).Dispose();
            return new ExcelFile();
        }

        public ExcelFilePaginator GetPaginator(PaginatorOptions options) => new ExcelFilePaginator();
    }

    public class ExcelFilePaginator
    {
        public IList<ExcelFilePage> Pages { get; } = new List<ExcelFilePage> { new ExcelFilePage() };
    }

    public class ExcelFilePage
    {
        public void Save(string path)
        {
            using (var page = new Bitmap(794, 1123))
            {
                page.SetResolution(96, 96);
                using (var g = Graphics.FromImage(page))
                    g.Clear(Color.White);
                page.Save(path, ImageFormat.Png);
            }
        }
    }
}
