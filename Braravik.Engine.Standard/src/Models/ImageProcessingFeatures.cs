/*
 * Image processing steps as single-bit values. They can be combined with OR and tested with AND:
 * Deskew | Denoise is 32 + 64 = 96.
 */
namespace Braravik.Engine.Standard.Models
{
    public enum ImageProcessingFeatures
    {
        Binarization = 0b_0000_0000_0001,
        Orientation = 0b_0000_0001_0000,
        Deskew = 0b_0000_0010_0000,
        Denoise = 0b_0000_0100_0000,
        Smoothing = 0b_0000_1000_0000,
        DotRemoval = 0b_0001_0000_0000,
        InvertText = 0b_0100_0000_0000,
        LineRemoval = 0b_1000_0000_0000
    }
}
