using System.Text.Json;
using System.Text.Json.Serialization;

namespace ZallaLor.LicensePortal
{
    /// <summary>
    /// A new options object per call (callers change it): enums such as LicenseStatus are read and
    /// written by name.
    /// </summary>
    public static class JsonOptionBuilder
    {
        public static JsonSerializerOptions GetDefaultOptions()
        {
            return new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };
        }
    }
}
