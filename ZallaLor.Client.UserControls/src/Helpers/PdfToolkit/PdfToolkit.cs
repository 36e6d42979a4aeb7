using System.Drawing.Imaging;
using System.IO;

namespace ZallaLor.PdfToolkit
{
    /// <summary>
    /// Page images of a PDF held in a stream.
    /// </summary>
    public sealed class PdfToolkit
    {
        private readonly Stream _pdf;

        public PdfToolkit(Stream pdf)
        {
            _pdf = pdf;
        }

        /// <summary>
        /// Writes page n (numbered from 1) to output as a PNG image; the PDF stream is read from where it stands.
        /// </summary>
        public void GetNthPage(Stream output, int n)
        {
            var path = Path.GetTempFileName();
            try
            {
                using (var file = File.Create(path))
                {
                    _pdf.CopyTo(file);
                }

                using (var document = new PdfDocument(path))
                using (var page = document.GetSectionBitmapAsync(PdfSection.Media, n, 150).GetAwaiter().GetResult())
                {
                    page.Save(output, ImageFormat.Png);
                }
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
