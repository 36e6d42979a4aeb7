/*
 * Carries a bitmap together with its size and position as double values.
 */
using System.Drawing;

namespace Braravik.Engine.Standard.Models
{
    public class DocumentImage
    {
        public Bitmap Image;
        public double Height;
        public double Width;
        public double Xcoordinate;
        public double Ycoordinate;
    }
}
