/*
 * Carries the corners of a selected region as integer coordinates, clamped so that none is
 * negative.
 */
namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when ROI is selected.
    /// </summary>
    public class ImageSelected
    {
        private readonly int startX;
        private readonly int startY;
        private readonly int endX;
        private readonly int endY;

        public int StartX => startX;

        public int StartY => startY;

        public int EndX => endX;

        public int EndY => endY;

        /// <summary>
        /// For example, (-5, 10, 200, -1) is stored as (0, 10, 200, 0). Start and end are not
        /// reordered.
        /// </summary>
        public ImageSelected(int sX, int sY, int eX, int eY)
        {
            startX = sX > 0 ? sX : 0;
            startY = sY > 0 ? sY : 0;
            endX = eX > 0 ? eX : 0;
            endY = eY > 0 ? eY : 0;
        }
    }
}
