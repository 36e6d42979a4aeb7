namespace Braravik.Engine.Word
{
    /// <summary>
    /// The A4 twip sizes equal the point sizes times DxaPerPoint (595 × 20 = 11900, 842 × 20 =
    /// 16840), so change both pairs together. EMUsPerInch / PointPerInch gives 12700 EMUs per
    /// point.
    /// </summary>
    internal static class Constants
    {
        // Tab space in points
        public const int TabSpacePoint = 30;
        // Spacing between characters in pixels
        public const int SpaceBetweenCharPx = 15;
        // Spacing between words
        public const int SpaceBetweenWord = 200;

        // EMUs per inch
        public const int EMUsPerInch = 914400;
        // Points per inch
        public const int PointPerInch = 72;
        // Standard DXA (twip) per point
        public const int DxaPerPoint = 20;
        // font type of the text
        public const string FontType = "Calibri";
        // page width in dxa
        public const int A4_WIDTH_DXA = 11900;
        // page height in dxa
        public const int A4_HEIGHT_DXA = 16840;
        // page width in points
        public const int A4_WIDTH_PT = 595;
        // page height in points
        public const int A4_HEIGHT_PT = 842;
    }
}
