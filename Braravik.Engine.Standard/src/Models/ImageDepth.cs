/*
 * Image bit depth choice. Bits24 is 0, so it is the default.
 */
namespace Braravik.Engine.Standard.Models
{
    public enum ImageDepth
    {
        Bits24,
        Bits8
    }
}
