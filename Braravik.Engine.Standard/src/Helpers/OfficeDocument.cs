/*
 * Loads a Word or Excel file with GemBox and renders single pages to System.Drawing bitmaps. The
 * constructor applies the GemBox licenses once per process, picks a loader from the file extension
 * and creates a temp folder for this instance. Render dispatches on Type and saves the requested
 * page as a BMP in that folder the first time it is asked for. It then returns an in-memory copy
 * read back from that BMP. Dispose deletes the folder. A file that Helper.IsOffice rejects leaves
 * the instance with no document and no folder.
 */
using System.Linq;
using System.Threading;
using Braravik.Engine.Standard.Models;
using GemBox.Document;
using GemBox.Spreadsheet;

namespace Braravik.Engine.Standard.Helpers
{
    public class OfficeDocument : System.IDisposable
    {
        public static SemaphoreSlim Semaphore = new SemaphoreSlim(1, 1);

        private const string DocLicense = "YOUR-GEMBOX-DOCUMENT-LICENSE-KEY";

        private const string SpLicense = "YOUR-GEMBOX-SPREADSHEET-LICENSE-KEY";
        /// <summary>
        /// isInit is set before the two SetLicense calls, so later instances skip them.
        /// </summary>
        private static bool isInit;

        private static void InitializeLicense()
        {
            if (isInit)
            {
                return;
            }

            isInit = true;
            GemBox.Document.ComponentInfo.SetLicense(DocLicense);
            GemBox.Spreadsheet.SpreadsheetInfo.SetLicense(SpLicense);
        }


        /// <summary>
        /// A single static generator means instances created in quick succession don't share a
        /// time-based seed.
        /// </summary>
        private static readonly System.Random _random = new System.Random();

        private DocumentModel _document;
        private ExcelFile _workbook;
        private string _tempFoldername;

        /// <summary>
        /// Document type
        /// </summary>
        public DocumentType Type;

        /// <summary>
        /// Number of page in the document
        /// </summary>
        public int PageCount
        {
            get
            {
                // Pagination is redone on every read. For Excel, only the active sheet counts,
                // matching RenderExcel, so page indexes line up.
                switch (Type)
                {
                    case DocumentType.Word:
                        return _document.GetPaginator().Pages.Count;
                    case DocumentType.Excel:
                        PaginatorOptions po = new PaginatorOptions() { SelectionType = SelectionType.ActiveSheet };
                        return _workbook.GetPaginator(po).Pages.Count;
                    default:
                        return 0;
                }
            }
        }


        /// <summary>
        /// Document path
        /// </summary>
        public string DocumentPath;

        /// <summary>
        /// This is just a document instance used for rendering the file
        /// </summary>
        /// <param name="documentPath">office file</param>
        /// <param name="password">document password</param>
        public OfficeDocument(string documentPath, string password)
        {
            InitializeLicense();
            // Lower-casing makes "Report.XLSX" and "report.xlsx" pick the same loader. The
            // extension alone decides the format.
            string ext = System.IO.Path.GetExtension(documentPath.ToLower());

            if (!Helper.IsOffice(documentPath))
            {
                return;
            }

            if (ext == ".xls" || ext == ".xlsx")
            {
                Type = DocumentType.Excel;
                if (ext == ".xls")
                {
                    _workbook = ExcelFile.Load(documentPath, new XlsLoadOptions() { Password = password });
                }
                else
                {
                    _workbook = ExcelFile.Load(documentPath, new XlsxLoadOptions() { Password = password });
                }
            }
            else
            {
                Type = DocumentType.Word;
                // Every other extension that IsOffice accepts loads as Word. A .doc file loads
                // without the password, and any other extension goes through the DOCX loader with
                // it.
                if (ext == ".doc")
                {
                    _document = DocumentModel.Load(documentPath, new DocLoadOptions());
                }
                else
                {
                    _document = DocumentModel.Load(documentPath, new DocxLoadOptions() { Password = password });
                }
            }

            // The temp folder name is the temp path plus eftempdocfo\$ and eight random
            // characters, for example ...\eftempdocfo\$K3X9A0QZ. Two instances rendering the same
            // page therefore never share a cached file.
            _tempFoldername = System.IO.Path.GetTempPath() + "\\eftempdocfo\\$" + GenerateRandomString();
            System.IO.Directory.CreateDirectory(_tempFoldername);
        }

        public System.Drawing.Bitmap Render(int pageNum)
        {
            switch (Type)
            {
                case DocumentType.Word:
                    return RenderWord(pageNum);
                case DocumentType.Excel:
                    return RenderExcel(pageNum);
                default:
                    return null;
            }
        }

        private System.Drawing.Bitmap RenderWord(int pageNum)
        {
            // pageNum is a zero-based index running from 0 to PageCount - 1.
            DocumentModelPage p = _document.GetPaginator().Pages[pageNum];
            string destFile = string.Format("{0}\\w{1}.bmp", _tempFoldername, pageNum);
            // Each page is saved once and reused on later calls. The "w" and "e" prefixes keep
            // Word and Excel pages apart.
            if (!System.IO.File.Exists(destFile))
            {
                p.Save(destFile);
            }

            // A Bitmap built from a file keeps that file locked until it is disposed. Returning a
            // copy and disposing the original lets Dispose delete the folder.
            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(destFile))
            {
                return Copy(bitmap);
            }
        }

        private System.Drawing.Bitmap RenderExcel(int pageNum)
        {
            // These are the same ActiveSheet options as PageCount, so a given index means the same
            // page in both.
            PaginatorOptions po = new PaginatorOptions() { SelectionType = SelectionType.ActiveSheet };
            ExcelFilePage p = _workbook.GetPaginator(po).Pages[pageNum];

            string destFile = string.Format("{0}\\e{1}.bmp", _tempFoldername, pageNum);
            if (!System.IO.File.Exists(destFile))
            {
                p.Save(destFile);
            }

            using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(destFile))
            {
                return Copy(bitmap);
            }
        }

        // The copy keeps the rendered page's resolution (a new bitmap takes the screen's under GDI+, none under
        // libgdiplus), which RasterizePage caps at the one asked for.
        private static System.Drawing.Bitmap Copy(System.Drawing.Bitmap page)
        {
            var copy = new System.Drawing.Bitmap(page);
            copy.SetResolution(page.HorizontalResolution, page.VerticalResolution);
            return copy;
        }

        string GenerateRandomString()
        {
            // Builds eight characters, each drawn from 36 letters and digits.
            return new string(System.Linq.Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 8)
                .Select(s => s[_random.Next(s.Length)]).ToArray());
        }

        public void Dispose()
        {
            // _tempFoldername is null only when the constructor returned early for a non-Office
            // file.
            if (_tempFoldername == null)
            {
                return;
            }

            // The recursive delete also removes the cached page BMPs.
            System.IO.Directory.Delete(_tempFoldername, true);
        }
    }
}
