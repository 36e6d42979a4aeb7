using System.Drawing;

namespace ZallaLor.Client.UserControls.Helpers
{
    public static class BitmapRotateFlip
    {
        /// <summary>
        /// A copy of the bitmap turned by rotation degrees counter-clockwise (whole quarters) and, with flipX,
        /// mirrored left to right afterwards; the source stays as it is.
        /// </summary>
        public static Bitmap RotateFlipImage(this Bitmap bitmap, int rotation, bool flipX)
        {
            var copy = new Bitmap(bitmap);
            switch ((rotation % 360 + 360) % 360)
            {
                case 90: copy.RotateFlip(RotateFlipType.Rotate270FlipNone); break;
                case 180: copy.RotateFlip(RotateFlipType.Rotate180FlipNone); break;
                case 270: copy.RotateFlip(RotateFlipType.Rotate90FlipNone); break;
            }
            if (flipX)
                copy.RotateFlip(RotateFlipType.RotateNoneFlipX);
            return copy;
        }
    }
}
