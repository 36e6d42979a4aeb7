/*
 * Holds the minimum and maximum X and Y bounds of a box as integers.
 */
namespace Braravik.Engine.Word
{
    public struct ImageBox
    {
        public int MinX;
        public int MaxX;
        public int MinY;
        public int MaxY;
    }
}
