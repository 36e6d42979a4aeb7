/*
 * PDF/A conformance levels with display names in standard notation, where None = 0 is the default.
 * Values 1 to 8 run by part (1, 2, 3) and then by level within each part. Part 1 has no U level.
 */
using System.ComponentModel;

namespace Braravik.Engine.Standard.Models
{
    public enum PdfAConformanceLevel
    {
        [Description("None")]
        None = 0,
        [Description("PDF/A-1A")]
        PdfA1A = 1,
        [Description("PDF/A-1B")]
        PdfA1B = 2,
        [Description("PDF/A-2A")]
        PdfA2A = 3,
        [Description("PDF/A-2B")]
        PdfA2B = 4,
        [Description("PDF/A-2U")]
        PdfA2U = 5,
        [Description("PDF/A-3A")]
        PdfA3A = 6,
        [Description("PDF/A-3B")]
        PdfA3B = 7,
        [Description("PDF/A-3U")]
        PdfA3U = 8
    }
}
