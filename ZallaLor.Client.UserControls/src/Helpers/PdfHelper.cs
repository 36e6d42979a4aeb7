using System.Drawing;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// The zone drawn on the preview (a moved or resized selection), in image coordinates, kept for the save.
    /// </summary>
    public static class PdfHelper
    {
        public static Rectangle EditedZone { get; private set; }

        public static void ImageZoneEditedForSave(int top, int left, int bottom, int right)
        {
            EditedZone = Rectangle.FromLTRB(left, top, right, bottom);
        }
    }
}
