// Stand-in for GemBox.Document (a document renderer, not served). Plain: SetLicense keeps the key it is
// given and checks nothing; Load opens the file (so a missing or locked file fails as it would) and the
// paginator gives one page, which Save writes as a blank white A4 page at 96 dpi
// (PNG bytes: libgdiplus reads no resolution back from a BMP).
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace GemBox.Document
{
    public static class ComponentInfo
    {
        internal static string LicenseKey;

        public static void SetLicense(string serialKey) => LicenseKey = serialKey;
    }

    public abstract class LoadOptions
    {
    }

    public class DocLoadOptions : LoadOptions
    {
    }

    public class DocxLoadOptions : LoadOptions
    {
        public string Password { get; set; }
    }

    public class DocumentModel
    {
        public static DocumentModel Load(string path, LoadOptions options)
        {
            File.OpenRead(path).Dispose();
            return new DocumentModel();
        }

        public DocumentModelPaginator GetPaginator() => new DocumentModelPaginator();
    }

    public class DocumentModelPaginator
    {
        public IList<DocumentModelPage> Pages { get; } = new List<DocumentModelPage> { new DocumentModelPage() };
    }

    public class DocumentModelPage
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
