// Stand-in for AForge.IntPoint (AForge is not served): an integer point, used by the blob counter and
// the shape checker that Braravik.Engine.Standard's Omr calls.
namespace AForge
{
    public struct IntPoint
    {
        public int X;
        public int Y;

        public IntPoint(int x, int y)
        {
            X = x;
            Y = y;
        }

        public override string ToString() => $"{X}, {Y}";
    }
}
