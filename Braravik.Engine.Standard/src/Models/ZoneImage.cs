/*
 * Describes a rectangular zone in the coordinates of an original image and scales it to crop
 * values for a raster of another size. The constructor sets the raster size equal to the original
 * size, so each ratio starts at 1 and the crop values equal the rounded zone values until
 * RasterWidth or RasterHeight is reassigned.
 */
using System;


namespace Braravik.Engine.Standard.Models
{
    public class ZoneImage
    {
        public double ZoneX;
        public double ZoneY;
        public double ZoneWidth;
        public double ZoneHeight;
        public double OriginalImageWidth;
        public double OriginalImageHeight;
        internal double RasterWidth;
        internal double RasterHeight;

        public ZoneImage(double zoneX, double zoneY, double zoneWidth, double zoneHeight, double originalImageWidth, double originalImageHeight)
        {
            ZoneX = zoneX;
            ZoneY = zoneY;
            ZoneWidth = zoneWidth;
            ZoneHeight = zoneHeight;
            OriginalImageWidth = originalImageWidth;
            OriginalImageHeight = originalImageHeight;
            RasterWidth = originalImageWidth;
            RasterHeight = originalImageHeight;
        }

        internal int CropX
        {
            get
            {
                // Example: original width 2000 and raster width 1000 give ratio 2, so ZoneX 300
                // crops at 150; Convert.ToInt32 rounds halves to even, so 150.5 becomes 150. An
                // original width of 0 gives ratio 0, the division yields infinity and
                // Convert.ToInt32 throws an OverflowException.
                var ratioX = OriginalImageWidth / RasterWidth;

                return Convert.ToInt32(ZoneX / ratioX);
            }
        }

        internal int CropY
        {
            get
            {
                var ratioY = OriginalImageHeight / RasterHeight;

                return Convert.ToInt32(ZoneY / ratioY);
            }
        }

        internal int CropWidth
        {
            get
            {
                var ratioX = OriginalImageWidth / RasterWidth;

                return Convert.ToInt32(ZoneWidth / ratioX);
            }
        }

        internal int CropHeight
        {
            get
            {
                var ratioY = OriginalImageHeight / RasterHeight;

                return Convert.ToInt32(ZoneHeight / ratioY);
            }
        }
    }
}
