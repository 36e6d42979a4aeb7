using System.Linq;
using System.Xml.Linq;
using Qualeto.Connectors;

namespace ZallaLor.Client.Settings.Classes;

/// <summary>
/// Keeps the connector elements of an XmlConnectors container in step with its list of connectors.
/// </summary>
internal static class Handler
{
    /// <summary>
    /// Makes sure every connector of the list stands as a child of the element that holds the list.
    /// </summary>
    public static void EnsureItemFromUnionExists(IConnectors container, XElement element)
    {
        if (container.Connectors == null)
        {
            return;
        }

        foreach (var connector in container.Connectors.OfType<XmlConnector>().Where(c => c.RootElement.Parent != element))
        {
            if (connector.RootElement.Parent != null)
            {
                connector.RootElement.Remove();
            }

            element.Add(connector.RootElement);
        }
    }

    /// <summary>
    /// Puts the connector elements in the order of the list, so a reload reads them in that order.
    /// </summary>
    public static void OrderElements(IConnectors container, XElement element)
    {
        var elements = container.Connectors.OfType<XmlConnector>().Select(c => c.RootElement).ToList();

        elements.Where(el => el.Parent == element).Remove();
        element.Add(elements);
    }
}

/// <summary>
/// The XElement forms the connector containers read with.
/// </summary>
internal static class ConnectorXElementExtensions
{
    /// <summary>
    /// The attribute's text, or null when the attribute is missing.
    /// </summary>
    public static string? GetAttributeValueString(this XElement element, string attribute)
    {
        return element.Attribute(attribute)?.Value;
    }

    /// <summary>
    /// Whether the element is the connector's own element or one for the same connector instance.
    /// </summary>
    public static bool Is(this XElement element, XmlConnector connector)
    {
        return element == connector.RootElement
               || (connector.InstanceGuid != null && element.Element(XmlConnector.InstanceGuidNode)?.Value == connector.InstanceGuid);
    }
}
