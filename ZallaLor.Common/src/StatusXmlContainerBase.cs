/*
 * Exposes the status attribute of a container's root element as a nullable bool, mapping true and
 * false to the XmlNodeStatus values Enabled and Disabled and back.
 */
using System;
using System.Xml.Linq;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Common
{
    public class StatusXmlContainerBase : XmlContainerBase, IStatus
    {
        public const string StatusAttribute = "status";

        public StatusXmlContainerBase(XElement root) : base(root)
        {
        }

        public void ValidateStatus()
        {
            // ValidateAttribute receives a setter and a getter for Status rather than a value, so
            // the base class works through this property.
            ValidateAttribute<bool?>(
                att => Status = att,
                () => Status);
        }

        public static bool? GetNodeStatus(XElement node)
        {
            // Case-insensitive, so "enabled" counts. Any parsed value other than Enabled gives
            // false.
            if (Enum.TryParse(node.GetAttributeValue(StatusAttribute), true, out XmlNodeStatus status))
                return status == XmlNodeStatus.Enabled;
            // A missing or unparsable attribute gives null, not false.
            return null;
        }

        /// <summary>
        /// GetNodeStatus
        /// </summary>
        public bool? Status
        {
            get { return GetNodeStatus(Root); }
            set
            {
                // Null is written as a null string value; otherwise the enum value Enabled or
                // Disabled is written.
                if (!value.HasValue)
                    XElementBase.SetAttribute<string>(Root, StatusAttribute, null);
                else
                    XElementBase.SetAttribute(Root, StatusAttribute, value.Value ? XmlNodeStatus.Enabled : XmlNodeStatus.Disabled);
            }
        }
    }
}
