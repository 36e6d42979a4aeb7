using System;
using Qualeto.CSCommon.Types.Interfaces;
using Qualeto.Types;

namespace Qualeto.CSCommon.Types
{
    /// <summary>
    /// Static class providing methods for converting strings
    /// into another type.
    /// </summary>
    public class Converters
    {
        /// <summary>
        /// Format string used to parse and write DateTime
        /// objects to a xml file. This format string follows
        /// the standard ISO format.
        /// </summary>
        public const string DateTimeFormatString = "o";

        /// <summary>
        /// Format string used to parse and write TimeSpan
        /// objects to a xml file. This format string follows
        /// the standard ISO format.
        /// </summary>
        public const string TimeSpanFormatString = "c";

        /// <summary>
        /// Converts a version string to its double format.
        /// </summary>
        /// <param name="version">Version string.</param>
        public static double ConvertVersion(string version)
        {
            double parseResult;

            // Only a decimal point is allowed: signs, exponents, thousands separators and
            // surrounding whitespace all fail, so "1.2" parses but " 1.2" or "-1" throws.
            if (Double.TryParse(version, global::System.Globalization.NumberStyles.AllowDecimalPoint,
                Qualeto.CSCommon.Types.Interfaces.Constants.DefaultCultureInfo, out parseResult))
            {
                return parseResult;
            }

		    throw new Qualeto.CSCommon.Types.InvalidVersionNumberException(version);
        }

           /// <summary>
        /// Converts object to the specified type.
        /// </summary>
        /// <typeparam name="T">Result type.</typeparam>
        /// <param name="obj">Object to convert.</param>
        public static T To<T>(IConvertible obj)
        {
            // For a nullable target the value is converted to the underlying type, because
            // ChangeType cannot target a Nullable type directly.
            Type targetType = typeof(T);
            Type baseType = Nullable.GetUnderlyingType(targetType);

            if (baseType == null)
            {
                return (T)Convert.ChangeType(obj, targetType, Constants.DefaultCultureInfo);
            }

            // A null input yields null only for nullable targets; for a non-nullable value type
            // ChangeType itself decides what happens with null.
            return obj != null
                     ? (T)Convert.ChangeType(obj, baseType, Constants.DefaultCultureInfo)
                     : default(T);
        }

        /// <summary>
        /// Converts a string to an int.
        /// </summary>
        /// <param name="value">String value.</param>
        public static int ToInt(string value)
        {
            int result;

            if (Int32.TryParse(value, out result))
            {
                return result;
            }

            throw new InvalidDataTypeException("int", value);
        }

        /// <summary>
        /// Converts a string to an unsigned int.
        /// </summary>
        /// <param name="value">String value.</param>
        public static uint ToUint(string value)
        {
            uint result;

            if (UInt32.TryParse(value, out result))
            {
                return result;
            }

            throw new InvalidDataTypeException("uint", value);
        }

        /// <summary>
        /// Converts a string to a double.
        /// </summary>
        /// <param name="value">String value.</param>
        public static double ToDouble(string value)
        {
            double result;

            // Accepts signs, exponents and surrounding whitespace, unlike ConvertVersion.
            if (Double.TryParse(value,
                    global::System.Globalization.NumberStyles.Float,
                    Constants.DefaultCultureInfo, out result))
            {
                return result;
            }

            throw new InvalidDataTypeException("double", value);
        }

        /// <summary>
        /// Converts a string to a TimeSpan. The string
        /// must follow this format: 
        /// 
        /// https://msdn.microsoft.com/en-us/library/zues3ctc(v=vs.110).aspx
        /// 
        /// </summary>
        /// <param name="value">String value.</param>
        public static TimeSpan ToTimeSpan(string value)
        {
            TimeSpan result;

            // Uses the current culture; "1.02:03:04" gives 1 day, 2 hours, 3 minutes and 4
            // seconds.
            if (TimeSpan.TryParse(value, out result))
            {
                return result;
            }

		    throw new InvalidDataTypeException("TimeSpan", value);
        }

        /// <summary>
        /// Converts a string to a DateTime.
        /// </summary>
        /// <param name="value">String value.</param>
        public static DateTime ToDateTime(string value)
        {
            DateTime result;

            // Trim with an empty array removes whitespace from both ends; a null value throws here
            // instead of raising InvalidDataTypeException.
            if (DateTime.TryParse(
                value.Trim(new char[] { }).TrimEnd(new char[] { }),
                Constants.DefaultCultureInfo,
                global::System.Globalization.DateTimeStyles.AdjustToUniversal,
                out result))
            {
                // AdjustToUniversal already converts a parsed offset to UTC; this call is the step
                // that turns an unspecified or local kind into UTC.
                return result.ToUniversalTime();
            }

		    throw new InvalidDataTypeException("DateTime", value);
        }

        /// <summary>
        /// Converts a string to a bool.
        /// Accepted values: true, yes, 1, false, no and 0
        /// </summary>
        /// <param name="value">String value.</param>
        public static bool ToBool(string value)
        {
            // Lowercasing makes the match case-insensitive, so "YES" is accepted; a null value
            // throws before any comparison.
            string tmp = value.ToLower();

            if (tmp == "true" || tmp == "yes" || tmp == "1")
            {
                return true;
            }
            else if (tmp == "false" || tmp == "no" || tmp == "0")
            {
                return false;
            }
            else
            {
			    throw new InvalidDataTypeException("bool", value);
            }
        }
    }
}
