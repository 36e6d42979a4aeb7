/*
 * Kinds of input document. Values are implicit, running from Pdf = 0 upward.
 */
namespace Braravik.Engine.Standard.Models
{
    public enum DocumentType
    {
        Pdf,
        Tiff,
        ImageFiles,
        ImageData,
        Word,
        Excel,
        Office
    }
}
