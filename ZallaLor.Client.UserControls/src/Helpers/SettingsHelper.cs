using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;

namespace ZallaLor.Client.UserControls.Helpers
{
    /// <summary>
    /// Where the user's signature, initials and stamp images are kept (the client's local cache), and
    /// their resize to the size they are placed on a page with.
    /// </summary>
    public static class SettingsHelper
    {
        private const int PlacedWidth = 200;

        public static string PortalCachePath(string fileName)
        {
            return Path.Combine(ZallaLor.Client.Common.Constants.CacheFolder, fileName);
        }

        /// <summary>Scales the image to the placed width, keeping its proportions.</summary>
        public static Bitmap ResizeImage(Bitmap image)
        {
            var height = System.Math.Max(1, image.Height * PlacedWidth / System.Math.Max(1, image.Width));
            var resized = new Bitmap(PlacedWidth, height);
            using (var g = Graphics.FromImage(resized))
            {
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.DrawImage(image, 0, 0, PlacedWidth, height);
            }
            image.Dispose();
            return resized;
        }
    }
}
