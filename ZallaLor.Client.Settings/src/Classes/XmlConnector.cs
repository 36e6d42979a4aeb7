/*
 * Keeps one connector's properties as child elements of a connector XML element. Every getter and
 * setter goes through Container, so that element is the only state. Connectors of other types are
 * turned into this form by CreateConnector, which copies their properties through these setters.
 * Settings text is stored either as an embedded XML element or as CDATA.
 */
using System;
using System.Xml.Linq;
using Qualeto.Connectors;
using ZallaLor.Common;
using Qualeto.Types;

namespace ZallaLor.Client.Settings.Classes;

public class XmlConnector : StatusXmlContainerBase, IConnector
{
    public const string RootNode = "connector";
    public const string NameNode = "name";
    public const string InstanceNameNode = "instancename";
    public const string InstanceGuidNode = "instanceguid";
    public const string GuidNode = "guid";
    public const string SettingsNode = "settings";
    public const string ConnectorVersionNode = "version";
    public const string IsExceptionHandlerNode = "isexceptionhandler";
    public const string ContinueOnErrorNode = "continueonerror";

    /// <summary>
    /// Returns null when source is null, even though the return type is not nullable.
    /// </summary>
    public static IConnector CreateConnector(IConnector source) => Connector.CreateConnector(typeof(XmlConnector), source)!;

    public XmlConnector() : base(new XElement(RootNode))
    {
    }

    public XmlConnector(XElement root) : base(root)
    {
        EnsureTagExists(RootNode);

        var container = Container;
    }

    public string? Name
    {
        get => XElementBase.GetElementAsString(Container, NameNode);
        set => Set(NameNode, value);
    }

    public string? InstanceName
    {
        get => XElementBase.GetElementAsString(Container, InstanceNameNode);
        set => Set(InstanceNameNode, value);
    }

    public string? Guid
    {
        get => XElementBase.GetElementAsString(Container, GuidNode);
        set => Set(GuidNode, value);
    }

    public string? ConnectorVersion 
    {
        get => XElementBase.GetElementAsString(Container, ConnectorVersionNode);
        set => Set(ConnectorVersionNode, value);
    }

    public bool? IsExceptionHandler
    {
        get => XElementBase.GetElementAsBool(Container, IsExceptionHandlerNode);
        set => Set(IsExceptionHandlerNode, value);
    }

    public bool? ContinueOnError
    {
        get => XElementBase.GetElementAsBool(Container, ContinueOnErrorNode);
        set => Set(ContinueOnErrorNode, value);
    }

    public string? Settings
    {
        get
        {
            // Only the first child node counts. An element comes back as its markup and CDATA as
            // its text. Any other node, or a missing settings element, gives null.
            switch (Container.Element(SettingsNode)?.FirstNode)
            {
                case XElement xElement:
                    return xElement.ToString();
                case XCData xData:
                    return xData.Value;
            }

            return null;
        }
        set
        {
            // The settings element is created even for a null or empty value, and in that case any
            // existing content stays in place.
            EnsureTagExists(SettingsNode);

            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            var settingsElement = GetElement(SettingsNode);

            // Clearing first makes the new value replace the old one rather than sit beside it.
            settingsElement.RemoveNodes();

            try
            {
                // Text that parses as one XML element, such as <opt a="1"/>, is embedded as
                // markup. Plain text such as key=value makes Parse throw, so it is wrapped in
                // CDATA instead.
                var xmlElement = XElement.Parse(value);

                settingsElement.Add(xmlElement);
            }
            catch (Exception)
            {
                var cData = new XCData(value);

                settingsElement.Add(cData);
            }
        }
    }

    public string? InstanceGuid
    {
        get => XElementBase.GetElementAsString(Container, InstanceGuidNode);
        set => Set(InstanceGuidNode, value);
    }
}
