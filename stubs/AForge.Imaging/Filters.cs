// Stand-in for the AForge.Imaging.Filters that Braravik.Engine.Standard's Omr calls (AForge is not served). Each filter does
// its pixel work: weighted greyscale, threshold, invert, grey to RGB, removal of small blobs and a 3x3
// median.
using System;
using System.Drawing;

namespace AForge.Imaging.Filters
{
    public class Grayscale
    {
        private readonly double _red, _green, _blue;

        public Grayscale(double cr, double cg, double cb)
        {
            _red = cr;
            _green = cg;
            _blue = cb;
        }

        /// <summary>
        /// An 8 bpp grey image comes back here as a copy, whereas AForge's Grayscale accepts only
        /// colour formats and throws UnsupportedImageFormatException on grey.
        /// </summary>
        public Bitmap Apply(Bitmap image)
        {
            var source = Pixels.Read(image);
            if (source.Channels == 1)
                return source.ToBitmap();
            var grey = Pixels.Create(source.Width, source.Height, 1);
            for (var y = 0; y < source.Height; y++)
                for (var x = 0; x < source.Width; x++)
                    grey[x, y] = (byte)Math.Min(255, _red * source[x, y, 2] + _green * source[x, y, 1] + _blue * source[x, y, 0]);
            return grey.ToBitmap();
        }
    }

    /// <summary>Pixels at or above the threshold become white, the others black.</summary>
    public class Threshold
    {
        private readonly int _threshold;

        public Threshold(int threshold)
        {
            _threshold = threshold;
        }

        /// <summary>
        /// This stub thresholds every byte of any format, each colour channel separately, while
        /// AForge's Threshold accepts only grey images.
        /// </summary>
        public Bitmap Apply(Bitmap image)
        {
            var pixels = Pixels.Read(image);
            for (var i = 0; i < pixels.Data.Length; i++)
                pixels.Data[i] = (byte)(pixels.Data[i] >= _threshold ? 255 : 0);
            return pixels.ToBitmap();
        }
    }

    public class Invert
    {
        public void ApplyInPlace(Bitmap image)
        {
            var pixels = Pixels.Read(image);
            for (var i = 0; i < pixels.Data.Length; i++)
                pixels.Data[i] = (byte)(255 - pixels.Data[i]);
            pixels.WriteTo(image);
        }
    }

    public class GrayscaleToRGB
    {
        /// <summary>
        /// This stub takes any format without a check, where AForge's GrayscaleToRGB accepts only 8
        /// bpp grey.
        /// </summary>
        public Bitmap Apply(Bitmap image)
        {
            var grey = Pixels.Read(image);
            var rgb = Pixels.Create(grey.Width, grey.Height, 3);
            for (var i = 0; i < rgb.Data.Length; i++)
                rgb.Data[i] = grey.Data[i / 3];
            return rgb.ToBitmap();
        }
    }

    /// <summary>Blacks out the blobs narrower than MinWidth or lower than MinHeight.</summary>
    public class BlobsFiltering
    {
        public int MinWidth { get; set; } = 1;

        public int MinHeight { get; set; } = 1;

        public void ApplyInPlace(Bitmap image)
        {
            var pixels = Pixels.Read(image);
            var counter = new BlobCounter();
            counter.Process(pixels);
            foreach (var blob in counter.GetObjectsInformation())
            {
                if (blob.Rectangle.Width >= MinWidth && blob.Rectangle.Height >= MinHeight)
                    continue;
                foreach (var point in counter.PointsOf(blob))
                    for (var c = 0; c < pixels.Channels; c++)
                        pixels[point.X, point.Y, c] = 0;
            }

            pixels.WriteTo(image);
        }
    }

    /// <summary>Each channel of each pixel becomes the median of its 3x3 neighbourhood.</summary>
    public class Median
    {
        public void ApplyInPlace(Bitmap image)
        {
            var source = Pixels.Read(image);
            var result = Pixels.Read(image);
            var window = new byte[9];
            for (var y = 0; y < source.Height; y++)
                for (var x = 0; x < source.Width; x++)
                    for (var c = 0; c < source.Channels; c++)
                    {
                        var n = 0;
                        for (var dy = -1; dy <= 1; dy++)
                            for (var dx = -1; dx <= 1; dx++)
                                if (x + dx >= 0 && x + dx < source.Width && y + dy >= 0 && y + dy < source.Height)
                                    window[n++] = source[x + dx, y + dy, c];
                        Array.Sort(window, 0, n);
                        result[x, y, c] = window[n / 2];
                    }

            result.WriteTo(image);
        }
    }
}
