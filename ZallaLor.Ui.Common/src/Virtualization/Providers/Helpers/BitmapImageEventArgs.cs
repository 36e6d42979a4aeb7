/*
 * Carries a page bitmap and its page number to ImageAddedEvent handlers; the bitmap given is
 * stored and returned as is.
 */
using System;
using System.Drawing;

namespace ZallaLor.Ui.Common.Virtualization.Providers.Helpers
{
    public class BitmapImageEventArgs : EventArgs
    {
        private readonly int _pageNumber;
        private readonly Bitmap _image;

        public BitmapImageEventArgs(Bitmap image, int pageNumber)
        {
            _pageNumber = pageNumber;
            _image = image;
        }

        public int PageNumber => _pageNumber;
        public Bitmap Image => _image;
    }
}
