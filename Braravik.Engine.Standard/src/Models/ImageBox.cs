/*
 * Mutable box of int minimum and maximum X and Y, copied by value.
 */
namespace Braravik.Engine.Standard.Models
{
    public struct ImageBox
    {
        public int MinX;
        public int MaxX;
        public int MinY;
        public int MaxY;
    }
}
