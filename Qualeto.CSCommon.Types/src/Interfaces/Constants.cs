using System.Globalization;
using Qualeto.CSCommon.Types.Properties;

namespace Qualeto.CSCommon.Types.Interfaces
{
    /// <summary>
    /// The culture used to read and write values, and the resource keys of the validation errors.
    /// </summary>
    public static class Constants
    {
        public static readonly CultureInfo DefaultCultureInfo = CultureInfo.InvariantCulture;

        public const string RequiredTypeErrorKey = nameof(Resources.VALIDATION_REQUIRED_VALUE);

        public const string RequiredObjectErrorKey = nameof(Resources.VALIDATION_REQUIRED_ELEMENT);
    }
}
