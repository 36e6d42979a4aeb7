/*
 * Scan settings carried by a template. Each setting is a string paired with a Locked flag, and two
 * page counts set the limits of a scan.
 */
namespace ZallaLor.WebService.Json.Dto
{
    public class JsonScanSettings
    {
        public string ScanType { get; set; }

        public bool ScanTypeLocked { get; set; }

        public string ScanColour { get; set; }

        public bool ScanColourLocked { get; set; }

        public string ScanResolution { get; set; }

        public bool ScanResolutionLocked { get; set; }

        public string ScanSide { get; set; }

        public bool ScanSideLocked { get; set; }

        public string ScanSize { get; set; }

        public bool ScanSizeLocked { get; set; }

        public string ScanOrientation { get; set; }

        public bool ScanOrientationLocked { get; set; }

        public string ScanSource { get; set; }

        public bool ScanSourceLocked { get; set; }

        /// <summary>
        /// ScanContinuously is the only boolean setting, and it also has a Locked partner.
        /// </summary>
        public bool ScanContinuously { get; set; }

        public bool ScanContinuouslyLocked { get; set; }
        
        /// <summary>
        /// The integer page limits have no Locked flag.
        /// </summary>
        public int MinimumPageCount { get; set; }
        
        public int MaximumPageCount { get; set; }
    }
}
