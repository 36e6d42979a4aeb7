using System;
using System.Globalization;

namespace ZallaLor.Common
{
    /// <summary>
    /// Thrown by ConvertVersion when the text does not parse as a number.
    /// </summary>
    public class InvalidVersionNumberException : Exception
    {
        public InvalidVersionNumberException(string version)
            : base(string.Format("Unable to convert version string {0} to a valid version number", version))
        {
        }
    }

    /// <summary>
    /// Carries the expected type tag (such as "INT32") and the raw text for callers that report bad
    /// values.
    /// </summary>
    public class InvalidDataTypeException : Exception
    {
        private readonly string _expectedDataType;
        private readonly string _stringValue;

        public string ExpectedDataType { get { return _expectedDataType; }}
        public string StringValue { get { return _stringValue; } }

        public InvalidDataTypeException(string dataType, string value)
        {
            _expectedDataType = dataType;
            _stringValue = value;
        }
    }

    /// <summary>
    /// Conversion utilities
    /// </summary>
    public class Converters
    {
        /// <summary>
        /// Format used to convert DateTime to string
        /// </summary>
        public const string DateTimeFormatString = "o";

        /// <summary>
        /// Format used to convert Timespan to string
        /// </summary>
        public const string TimeSpanFormatString = "c";

        /// <summary>
        /// Converts a version string into its corresponding double value; if the given string is not a recognizable version, then an exception is thrown
        /// </summary>
        public static double ConvertVersion(string version)
        {
            // A version is read as a double with invariant culture, so "1.10" equals 1.1 and
            // compares below "1.9".
            double result;
            
            if (double.TryParse(version, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            
            throw new InvalidVersionNumberException(version);
        }

        /// <summary>
        /// Changes obj to T with invariant culture. For a nullable T, a null obj gives null, and
        /// otherwise obj is converted to the underlying type.
        /// </summary>
        public static T To<T>(IConvertible obj)
        {
            Type type = typeof(T);

            Type u = Nullable.GetUnderlyingType(type);

            if (u == null)
                return (T)Convert.ChangeType(obj, type, CultureInfo.InvariantCulture);
            else
                return obj == null ? default(T) : (T)Convert.ChangeType(obj, u, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Converts the given string to an int value; throws an exception if the given string cannot be parsed.
        /// </summary>
        public static int ToInt(string value)
        {
            int result;
            if (Int32.TryParse(value, out result))
            {
                return result;
            }
            throw new InvalidDataTypeException("INT32", value);

        }

        /// <summary>
        /// Converts the given string to a uint value; throws an exception if the given string cannot be parsed.
        /// </summary>
        public static uint ToUint(string value)
        {
            uint result;
            if (UInt32.TryParse(value, out result))
            {
                return result;
            }
            throw new InvalidDataTypeException("UINT32", value);
        }

        /// <summary>
        /// Converts the given string to a double value; throws an exception if the given string cannot be parsed.
        /// </summary>
        public static double ToDouble(string value)
        {
            double result;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out result))
            {
                return result;
            }
            throw new InvalidDataTypeException("REAL", value);
        }

        /// <summary>
        /// Converts the given string to a TimeSpan value; throws an exception if the given string cannot be parsed
        /// </summary>
        public static TimeSpan ToTimeSpan(string value)
        {
            TimeSpan result;
            // Parses with the current culture, not the "c" format given in TimeSpanFormatString.
            if(TimeSpan.TryParse(value, out result))
            {
                return result;
            }
            throw new InvalidDataTypeException("TIMESPAN", value);
        }


        /// <summary>
        /// Converts the given string to a DateTime value; throws an exception if the given string cannot be parsed
        /// </summary>
        public static DateTime ToDateTime(string value)
        {
            DateTime result;
            // Text with no zone is taken as UTC. Text with an offset is adjusted to UTC, so the
            // result's Kind is always Utc.
            if(DateTime.TryParse(value.TrimStart().TrimEnd(), CultureInfo.InvariantCulture,
                DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out result))
            {
                return result.ToUniversalTime();
            }
            throw new InvalidDataTypeException("DATETIME", value);
        }

        public static bool ToBool(string value)
        {
            // Matching ignores case, so "Yes" and "yes" both give true. A null value throws a
            // NullReferenceException here.
            var formattedValue = value.ToUpper();
            if (formattedValue.Equals("TRUE") || formattedValue.Equals("1") || formattedValue.Equals("YES"))
                return true;
            if (formattedValue.Equals("FALSE") || formattedValue.Equals("0") || formattedValue.Equals("NO"))
                return false;

            throw new InvalidDataTypeException("BOOLEAN", value);
        }
    }
}
