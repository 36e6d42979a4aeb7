using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ZallaLor.Common
{
    /// <summary>
    /// XElement helpers for the settings containers.
    /// </summary>
    public static class XElementExtensions
    {
        /// <summary>
        /// The attribute that stamps a settings element with the time it was last saved.
        /// </summary>
        public const string DateTimeAttribute = "datetime";

        /// <summary>
        /// Before a save: when the element carries a "datetime" attribute, sets it to the current time (UTC, "o"
        /// format, as XElementBase writes dates). An element without one is left as it is.
        /// </summary>
        public static void ModifyDateTimeIfEquiped(this XElement element)
        {
            if (element.Attribute(DateTimeAttribute) != null)
                XElementBase.SetAttribute(element, DateTimeAttribute, DateTime.UtcNow);
        }

        /// <summary>
        /// A child node as T, or defaultValue when it is missing (XElementBase.GetXMLValue).
        /// </summary>
        public static T GetXMLValue<T>(this XElement element, string node, T defaultValue = default(T))
        {
            return XElementBase.GetXMLValue(element, node, defaultValue);
        }

        /// <summary>
        /// The item nodes under the list node, or null when the list node is missing (XElementBase.GetElements).
        /// </summary>
        public static IEnumerable<XElement> GetAsEnumerable(this XElement element, string listNode, string itemNode)
        {
            return XElementBase.GetElements(element, listNode, itemNode);
        }
    }
}
