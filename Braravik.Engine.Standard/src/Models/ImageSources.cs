/*
 * Where an image comes from. Local is 0, so it is the default.
 */
namespace Braravik.Engine.Standard.Models
{
    public enum ImageSources
    {
        Local,
        ImageProcessing
    }
}
