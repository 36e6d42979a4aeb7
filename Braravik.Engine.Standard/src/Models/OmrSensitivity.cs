/*
 * OMR sensitivity levels with display names. Values rise from Low = 0, the default, to High = 3.
 */
using System.ComponentModel;

namespace Braravik.Engine.Standard.Models
{
    public enum OmrSensitivity
    {
        [Description("Low")]
        Low = 0,
        [Description("Normal")]
        Normal = 1,
        [Description("Medium")]
        Medium = 2,
        [Description("High")]
        High = 3
    }
}
