using System.ComponentModel;

namespace Braravik.Engine.Models
{
    /// <summary>
    /// Native codes are zero for success and negative for failure.
    /// </summary>
    public enum ImageProResult
    {
        [Description("NORMAL_RETURN")]
        NormalReturn = 0,          // Error No = 0.
        [Description("ERROR_RETURN")]
        ErrorReturn = -1,          // Error code is between -1 and INT_MIN.
        [Description("ERROR_PARAMETER")]
        ErrorParameter = -2,       // It means parameter error (such as NULL pointer).
        [Description("ERROR_ALLOC")]
        ErrorAlloc = -3,           // It means memory error.
        [Description("NOVALUE_RETURN")]
        NovalueReturn = -4,        // It means that some data you want is not there.
        /// <summary>
        /// InvalidData stands apart from the native range of -1 to -4.
        /// </summary>
        [Description("INVALID_DATA")]
        InvalidData = -1000
    }
}
