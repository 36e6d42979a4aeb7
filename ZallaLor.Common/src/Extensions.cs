using System;
using System.Xml.Linq;

namespace ZallaLor.Common
{
    /// <summary>
    /// Extension forms of the Converters parsers and of the XML reads that XElementBase and its subclasses use.
    /// Internal, so they do not meet other libraries' string extensions (ServiceStack.Text's ToInt, ...) in callers.
    /// </summary>
    internal static class Extensions
    {
        public static XName AsXName(this string name)
        {
            return XName.Get(name);
        }

        /// <summary>
        /// The element's text, or null for a null element.
        /// </summary>
        public static string GetStringValue(this XElement element)
        {
            return element?.Value;
        }

        /// <summary>
        /// The attribute's text, or null when the attribute is missing.
        /// </summary>
        public static string GetAttributeValue(this XElement element, string attribute)
        {
            return element?.Attribute(attribute.AsXName())?.Value;
        }

        public static bool ToBool(this string value) { return Converters.ToBool(value); }

        public static int ToInt(this string value) { return Converters.ToInt(value); }

        public static uint ToUint(this string value) { return Converters.ToUint(value); }

        public static double ToDouble(this string value) { return Converters.ToDouble(value); }

        public static TimeSpan ToTimeSpan(this string value) { return Converters.ToTimeSpan(value); }

        public static DateTime ToDateTime(this string value) { return Converters.ToDateTime(value); }

        /// <summary>
        /// One exception as text: its type, message and stack trace (Utils.Expand walks the inner ones).
        /// </summary>
        public static string ToText(this Exception ex)
        {
            return string.Format("{0}: {1}\n{2}", ex.GetType().FullName, ex.Message, ex.StackTrace);
        }
    }
}
