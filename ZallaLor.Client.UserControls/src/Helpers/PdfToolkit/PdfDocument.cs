using System;
using System.Drawing;
using System.Threading.Tasks;
using Braravik.Engine.Standard;

namespace ZallaLor.PdfToolkit
{
    /// <summary>
    /// The part of a page a bitmap is made of: Media is the whole page.
    /// </summary>
    public enum PdfSection
    {
        Media
    }

    /// <summary>
    /// A PDF file whose pages are rendered through the engine; opening a file that is no readable PDF fails.
    /// </summary>
    public sealed class PdfDocument : IDisposable
    {
        private readonly DocumentProcessor _processor = new DocumentProcessor();

        public PdfDocument(string path)
        {
            _processor.Open(path, string.Empty, false);
        }

        /// <summary>
        /// The page (numbered from 1) rendered at dpi.
        /// </summary>
        public Task<Bitmap> GetSectionBitmapAsync(PdfSection section, int pageNumber, int dpi)
        {
            return Task.Run(() => _processor.GetOriginalPageImage(_processor.Documents[0], pageNumber - 1, dpi));
        }

        public void Dispose()
        {
            _processor.Dispose();
        }
    }
}
