/*
 * Exposes a container element's "status" attribute as a nullable switch: true when it parses as
 * Enabled, false for any other XmlNodeStatus name, and null when it is absent or names no member.
 */
using System;
using System.Xml.Linq;
using Qualeto.Types;
using ZallaLor.Common;

namespace ZallaLor.Client.Settings.Classes;

public class StatusXmlContainerBase : XmlContainerBase, IStatus
{
    //indicates whether the status is enabled.
    public const string StatusAttribute = "status";

    public StatusXmlContainerBase(XElement root) : base(root)
    {
    }

    public void ValidateStatus()
    {
        ValidateAttribute(att => Status = att, () => Status);
    }

    public static bool? GetNodeStatus(XElement node)
    {
        // Parsing ignores case, so "enabled" and "ENABLED" both give true, while text such as "on"
        // gives null.
        if (Enum.TryParse<XmlNodeStatus>(XElementBase.GetAttributeAsString(node, StatusAttribute), true, out var status))
        {
            return status == XmlNodeStatus.Enabled;
        }

        return null;
    }

    public bool? Status
    {
        get => GetNodeStatus(Container);
        set
        {
            if (value == null)
            {
                // Null is passed on as a null string rather than as an enum value.
                XElementBase.SetAttribute(Container, StatusAttribute, (string?)null);
            }
            else
            {
                XElementBase.SetAttribute(Container, StatusAttribute, value.Value ? XmlNodeStatus.Enabled : XmlNodeStatus.Disabled);
            }
        }
    }
}
