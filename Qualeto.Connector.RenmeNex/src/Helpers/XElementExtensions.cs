/*
 * Exposes four XElementBase helpers as XElement extension methods, each passing its arguments
 * straight through, so XElementBase's behaviour on a missing node or attribute holds here
 * unchanged.
 */
using System.Xml.Linq;
using Qualeto.CSCommon.Types;

namespace Qualeto.Connector.RenmeNex.Helpers
{
    /// <summary>
    /// The XElementBase helpers in the extension form the settings classes call them.
    /// </summary>
    internal static class XElementExtensions
    {
        public static XElement Set<T>(this XElement parent, string node, T value) => XElementBase.Set(parent, node, value);

        public static XAttribute SetAttribute<T>(this XElement node, string attribute, T value) => XElementBase.SetAttribute(node, attribute, value);

        /// <summary>
        /// Both readers return the raw string, and turning it into another type is left to the
        /// caller.
        /// </summary>
        public static string GetString(this XElement parent, string node) => XElementBase.GetString(parent, node);

        public static string GetStringAttribute(this XElement node, string attribute) => XElementBase.GetStringAttribute(node, attribute);
    }
}
