/*
 * Groups two nested parameter holders, one for line detection and one for dot removal, as plain
 * public integer and flag fields.
 */
namespace Braravik.Engine.Standard.Models
{
    public class ImageProcessingSettings
    {
        public class LineDetection
        {
            public int LineType;
            public int MinHeight;
            public int MinLength;
        }

        public class DotRemoval {
            public int MinWidth;
            public int MaxWidth;
            public int MinHeight;
            public int MaxHeight;
            public bool BackgroundWhite;
        }
    }
}
