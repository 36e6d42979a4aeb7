/*
 * Plain value structs nest as PdfImageArray holding an ImageE, which holds a BraravikImage whose
 * pixel data is reachable only through a raw IntPtr.
 */
using System;

namespace Braravik.Engine.Models
{
    public struct BraravikImage
    {
        public IntPtr ImageArray;
        public int LWidth;
        public int LHeight;
        public int LWidthLine;
        public int LBitCount;
    }

    public struct ImageE
    {
        public BraravikImage NImage;
        public int Size;
    }

    public struct PdfImageArray
    {
        public ImageE Image;
        public int PageNumber;
        public IntPtr Ptr;
    }
}
