// Stand-in helper for the AForge.Imaging stand-in (AForge is not served): reads and writes a bitmap's
// pixels as grey bytes (8 bpp indexed) or B, G, R bytes (any other format, read through 32 bpp), which is how the
// filters that Braravik.Engine.Standard's Omr calls do their pixel work.
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging
{
    internal sealed class Pixels
    {
        public readonly int Width;
        public readonly int Height;
        public readonly int Channels;
        public readonly byte[] Data;

        private Pixels(int width, int height, int channels)
        {
            Width = width;
            Height = height;
            Channels = channels;
            Data = new byte[width * height * channels];
        }

        public static Pixels Create(int width, int height, int channels) => new Pixels(width, height, channels);

        public byte this[int x, int y, int c = 0]
        {
            get => Data[(y * Width + x) * Channels + c];
            set => Data[(y * Width + x) * Channels + c] = value;
        }

        /// <summary>Other formats than 8 bpp grey are read as 32 bpp and kept as B, G, R.</summary>
        public static Pixels Read(Bitmap bitmap)
        {
            var grey = bitmap.PixelFormat == PixelFormat.Format8bppIndexed;
            var pixels = new Pixels(bitmap.Width, bitmap.Height, grey ? 1 : 3);
            var data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, grey ? bitmap.PixelFormat : PixelFormat.Format32bppArgb);
            var row = new byte[grey ? pixels.Width : pixels.Width * 4];
            for (var y = 0; y < pixels.Height; y++)
            {
                Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, row.Length);
                for (var x = 0; x < row.Length; x++)
                    if (grey || x % 4 < 3)
                        pixels.Data[y * pixels.Width * pixels.Channels + (grey ? x : x / 4 * 3 + x % 4)] = row[x];
            }

            bitmap.UnlockBits(data);
            return pixels;
        }

        public Bitmap ToBitmap()
        {
            var bitmap = new Bitmap(Width, Height, Channels == 1 ? PixelFormat.Format8bppIndexed : PixelFormat.Format24bppRgb);
            if (Channels == 1)
            {
                var palette = bitmap.Palette;
                for (var i = 0; i < 256; i++)
                    palette.Entries[i] = Color.FromArgb(i, i, i);
                bitmap.Palette = palette;
            }

            WriteTo(bitmap);
            return bitmap;
        }

        public void WriteTo(Bitmap bitmap)
        {
            var data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, bitmap.PixelFormat);
            for (var y = 0; y < Height; y++)
                Marshal.Copy(Data, y * Width * Channels, data.Scan0 + y * data.Stride, Width * Channels);
            bitmap.UnlockBits(data);
        }
    }
}
