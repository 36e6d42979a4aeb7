/*
 * Opens a file with the Braravik.Engine DocumentProcessor in the constructor and serves its pages
 * as bitmaps and WPF image sources until Dispose closes it. LoadThumbnails renders every page of
 * the first document and passes each one to Add, which numbers it, raises ImageAddedEvent and then
 * disposes it. GetBitmapImageAsync renders one page on request at 144 dpi, or at 300 dpi for
 * saving, and rescales very large renders. A linked token source, cancelled by Dispose, guards the
 * image-source tasks.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Braravik.Engine.Models;
using Braravik.Engine.Standard;
using Braravik.Engine.Standard.Models;
using NLog;
using ZallaLor.Ui.Common.Virtualization.Providers.Helpers;
using ZallaLor.Ui.Common.Virtualization.Providers.Interfaces;

namespace ZallaLor.Ui.Common.Virtualization.Providers
{
    /// <summary>
    /// Provides bitmap, image source from Braravik.Engine image processing
    /// </summary>
    public partial class ImageStoreProvider : IImageSourceReadProvider, IBitmapImageReadProvider, IBitmapImageWriteProvider
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// 1-based counter used by Add; LoadThumbnails resets it to 0, so a full load numbers pages
        /// from 1 to the document's page count.
        /// </summary>
        private int _pageNumber;
        /// <summary>
        /// Linked to the caller's token, so either that token or Dispose cancels pending
        /// GetImageSourceAsync work.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        internal DocumentProcessor DocumentProcessor;

        public ImageStoreProvider(string fileName, CancellationToken cancellationToken, Configure configure)
        {
            _cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            DocumentProcessor = new DocumentProcessor {Config = configure};

            FileName = fileName;
            DocumentProcessor.Open(FileName, string.Empty, false);
        }

        public void LoadThumbnails()
        {
            var doc = DocumentProcessor.Documents[0];
            // Either way the counter is reset and every page, from index 0 upward, goes to Add.
            if (doc.Type == default(DocumentType))
            {
                _pageNumber = 0;
                for (int i = 0; i < doc.PageNumber; i++)
                {
                    var image = DocumentProcessor.GetOriginalPageImage(doc, i);
                    Add(image);
                }
            }
            else
            {
                _pageNumber = 0;
                for (int i = 0; i < doc.PageNumber; i++)
                {
                    var image = DocumentProcessor.GetOriginalPageImage(doc, i);
                    Add(image);
                }
            }
        }


        /// <summary>
        /// Raises ImageAddedEvent for every page of the opened file.
        /// </summary>
        public void LoadAllImages() => LoadThumbnails();

        /// <summary>
        /// File name for all ImageStore
        /// </summary>
        private string FileName { get; }

        /// <summary>
        /// Page count for pdf
        /// </summary>
        public int PageCount => DocumentProcessor.PageCount;

        /// <summary>
        /// This event is triggered from Document Processor
        /// </summary>
        public event EventHandler<BitmapImageEventArgs> ImageAddedEvent;


        /// <summary>
        /// Get bitmap from Document Processor
        /// </summary>
        public async Task<Bitmap> GetBitmapImageAsync(int pageNumber, bool isSaveComposition = false)
        {
            // Get bitmap from Document Processor
            try
            {
                // With exactly one document, pageNumber is 1-based and maps to page index
                // pageNumber - 1; after Dispose the processor is null, so neither branch matches
                // and null is returned.
                if (DocumentProcessor?.Documents.Count == 1)
                {
                    var doc = DocumentProcessor.Documents[0];
                    if (doc.PdfDocument == null)
                        return DocumentProcessor.GetOriginalPageImage(doc, pageNumber - 1, isSaveComposition ? 300 : 144);

                    Bitmap imgTest = DocumentProcessor.GetOriginalPageImage(doc, pageNumber - 1, isSaveComposition ? 300 : 144);
                    
                    // A null first render triggers one more identical call, and its result is
                    // returned unchecked.
                    if (imgTest == null)
                    {
                        return DocumentProcessor.GetOriginalPageImage(doc, pageNumber - 1, isSaveComposition ? 300 : 144);
                    }


                    // Renders wider or taller than 10000 pixels are rescaled so the longer side
                    // becomes 14400 and the aspect ratio holds: 20000 by 12000 gives a factor of
                    // about 1.389 and a result of 14400 by 8640.
                    if (imgTest.Width > 10000 || imgTest.Height > 10000)
                    {


                        double scalingfactor;  
                        if (imgTest.Width >= imgTest.Height)  
                            scalingfactor = imgTest.Width / 14400d;  
                        else  
                            scalingfactor = imgTest.Height / 14400d;  
  
  
                        var newWidth = (int)(imgTest.Width / scalingfactor); 
                        var newHeight = (int)(imgTest.Height / scalingfactor); 
                      

                        var resized = ResizeBitmap(imgTest, new Size(newWidth, newHeight));
                        // The oversized render is disposed once the resized copy exists; the
                        // caller owns whichever bitmap is returned.
                        imgTest.Dispose();
                        return resized;


                    }

                    return imgTest;


                }

                // With several documents, each document is treated as one page, selected by
                // pageNumber; its first page (index 0) is shown.
                if (DocumentProcessor?.Documents.Count > 1)
                {
                    var doc = DocumentProcessor.Documents[pageNumber - 1];
                    return DocumentProcessor.GetOriginalPageImage(doc, 0, isSaveComposition ? 300 : 144);
                }

                return null;
            }
            catch(Exception aex)
            {
                // Out-of-range page requests, recognised by the exception message, are logged and
                // yield null; every other exception propagates.
                if (aex.Message.Contains("Wrong pageIndex value"))
                {
                    Logger.Error(aex.Message);
                    return null;
                }
                throw;
            }

        }

      

        /// <summary>
        /// Get image source from Document Processor
        /// </summary>
        public async Task<ImageSource> GetImageSourceAsync(Configure configure, int pageNumber, int imageProcessingFeatures = 0)
        {
            // The document image is read on the calling thread, with pageNumber - 1 as the
            // document index; only the conversion runs on the thread pool.
            var img = DocumentProcessor.Documents[pageNumber - 1].Img;

            return await Task.Run(() =>
            {
                var cancellationToken = _cancellationTokenSource.Token;
                // Throws OperationCanceledException if Dispose or the caller's token has already
                // cancelled.
                cancellationToken.ThrowIfCancellationRequested();

                return img.ImageArray.ToImageSource(img.LWidth, img.LHeight, img.LBitCount);
            }, _cancellationTokenSource.Token);
        }

        /// <summary>
        /// Triggers ImageAddedEvent
        /// </summary>
        private void DoImageAddedEvent(Bitmap image, int pageNumber)
        {
            ImageAddedEvent?.Invoke(this, new BitmapImageEventArgs(image, pageNumber));
        }

        /// <summary>
        /// Add bitmap
        /// </summary>
        public void Add(Bitmap image)
        {
            // The counter rises first, so the first image is page 1; handlers must finish with the
            // bitmap before returning, because it is disposed right after the event.
            _pageNumber += 1;

            DoImageAddedEvent(image, _pageNumber);
            image.Dispose();
        }

        /// <summary>
        /// Dispose all
        /// </summary>
        public void Dispose(bool disposing)
        {
            // A null source means disposal already ran, so repeat calls do nothing.
            if (_cancellationTokenSource == null)
                return;

            _cancellationTokenSource.Cancel();

            if (disposing)
            {
                _cancellationTokenSource.Dispose();
            }

            _cancellationTokenSource = null;
        }

        public void Dispose()
        {
            // The processor is closed and cleared before the token source is cancelled; after
            // this, GetBitmapImageAsync returns null.
            DocumentProcessor?.Close();
            DocumentProcessor = null;

            Dispose(true);
        }

    }


}
