namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Values the workspace (DesktopClientMainViewModel) reads: the size of an inserted blank page (A4 at 200 dpi),
    /// its caption, and the rotation angles of a composition page.
    /// </summary>
    public static class Constants
    {
        public const int PageWidth = 1654;
        public const int PageHeight = 2339;
        public const string BlankPageCaptionTemplate = "Blank page {0}";

        public static class Rotation
        {
            public const int QuarterCircle = 90;
            public const int HalfCircle = 180;
            public const int ThreeQuarterCircle = 270;
            public const int FullCircle = 360;
        }
    }
}
