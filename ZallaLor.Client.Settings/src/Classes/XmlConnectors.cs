using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Qualeto.Connectors;
using Qualeto.CSCommon.Types;
using Qualeto.Types;
using XmlContainerBase = ZallaLor.Common.XmlContainerBase;

namespace ZallaLor.Client.Settings.Classes;

public class XmlConnectors : XmlContainerBase, IConnectors
{
    public const string RootNode = "connectors";
    public const string StoreTemplateMetadataAttribute = "storemetadata";

    public static IConnectors CreateConnectors(IConnectors? source) => global::ZallaLor.Client.Settings.Classes.Connectors.CreateConnectors(typeof(XmlConnectors), typeof(XmlConnector), source)!;

    private readonly List<IConnector> _connectors = [];

    public XmlConnectors() : base(new XElement(RootNode))
    {
    }

    public XmlConnectors(XElement root) : base(root)
    {
        EnsureTagExists(RootNode);

        var container = Container;

        //Check whether the container exists.
        if (container == null)
        {
            return;
        }

        Connectors = _connectors.AsReadOnly();

        //Load all connectors.
        LoadConnectors();
    }

    /// <summary>
    /// Loads the connectors.
    /// </summary>
    private void LoadConnectors()
    {
        var connectorNodes = Container.Elements().Where(el => string.Compare(el.Name.LocalName,
            XmlConnector.RootNode, StringComparison.OrdinalIgnoreCase) == 0);

        foreach (var connectorNode in connectorNodes)
        {
            _connectors.Add(new XmlConnector(connectorNode));
        }
    }

    public bool? StoreMetadata
    {
        get
        {
            var attribute = Container.GetAttributeValueString(StoreTemplateMetadataAttribute);
            
            return string.IsNullOrEmpty(attribute)
                ? null
                : string.Compare(bool.TrueString, attribute, StringComparison.OrdinalIgnoreCase) == 0;
        }
        set => XElementBase.SetAttribute(Container, StoreTemplateMetadataAttribute, value);
    }

    /// <summary>
    /// Gets the collection of connectors.
    /// </summary>
    public ReadOnlyCollection<IConnector>? Connectors { get; private set; }

    /// <summary>
    /// Gets the base XML element in the XML document.
    /// </summary>
    public XElement? RootElement { get; set; }

    /// <summary>
    /// Adds the xml connector.
    /// </summary>
    /// <param name="connector">The connector.</param>
    /// <exception cref="ArgumentNullException">connector</exception>
    private void AddXmlConnector(IConnector connector)
    {
        if (connector is not XmlConnector xmlConnector)
        {
            throw new ArgumentNullException();
        }

        Container.Add(xmlConnector.RootElement);

        try
        {
            _connectors.Add(xmlConnector);
        }
        catch (Exception)
        {
            xmlConnector.RootElement.Remove();
            throw;
        }

        Handler.EnsureItemFromUnionExists(this, Container);
    }

    /// <summary>
    /// Adds the <see cref="connector"/>. to the <see cref="IConnectors.Connectors"/> list.
    /// When adding the new connector the collection of connectors
    /// in the XML file will not be updated until the <see cref="XDocument.Save(string)"/> method is called.
    /// </summary>
    /// <param name="connector">The connector.</param>
    public IConnector? AddConnector(IConnector? connector)
    {
        if (connector == null)
        {
            return null;
        }

        if (Connectors == null)
        {
            Connectors = _connectors.AsReadOnly();
        }

        var newXmlConnector = connector as XmlConnector
                              ?? XmlConnector.CreateConnector(connector) as XmlConnector;

        AddXmlConnector(newXmlConnector!);

        return newXmlConnector;
    }

    /// <summary>
    /// Swaps the connectors.
    /// </summary>
    /// <param name="index1">The index1.</param>
    /// <param name="index2">The index2.</param>
    public void SwapConnectors(int index1, int index2)
    {
        if (_connectors.Count < 2 || index1 == index2 || index1 < 0 || index2 < 0)
        {
            return;
        }

        var c = _connectors[index1];
        _connectors[index1] = _connectors[index2];
        _connectors[index2] = c;

        Handler.OrderElements(this, Container);
    }

    public void MoveConnector(int fromPosition, int toPosition)
    {
        if (fromPosition == toPosition || _connectors.Count < 2 || fromPosition < 0 || toPosition < 0)
        {
            return;
        }

        var c = _connectors[fromPosition];
        _connectors.RemoveAt(fromPosition);
        _connectors.Insert(toPosition, c);

        Handler.OrderElements(this, Container);
    }

    /// <summary>
    /// Removes the <see cref="connector"/>. from the <see cref="IConnectors.Connectors"/> list.
    /// This method also removes the corresponding XML element for this connector
    /// from the XML file.
    /// </summary>
    /// <param name="connector">The connector.</param>
    /// <returns>
    ///   <c>true</c> if item is successfully removed; otherwise, <c>false</c>.
    /// </returns>
    public bool RemoveConnector(IConnector? connector)
    {
        if (connector is not XmlConnector xmlConnector)
        {
            return false;
        }

        if (xmlConnector.RootElement.Parent != null)
        {
            xmlConnector.RootElement.Remove();
        }

        var conn = _connectors.Contains(xmlConnector) ? xmlConnector : _connectors.FirstOrDefault(x => Equals(x.Name, connector!.Name)
                                                   && Equals(x.ConnectorVersion, connector!.ConnectorVersion)
                                                   && Equals(x.IsExceptionHandler, connector!.IsExceptionHandler));

        var result = _connectors.Remove(conn!);

        if (_connectors.Count == 0)
        {
            Connectors = null;
        }

            var element = Container
                          .Elements()
                          .FirstOrDefault(x => x.Is(xmlConnector));

        if (element != null)
        {
            element.Remove();
        }

        Handler.EnsureItemFromUnionExists(this, Container);

        return result;
    }

    public void RemoveAllConnectors()
    {
        Container.Elements().Where(el => string.Compare(el.Name.LocalName,
            XmlConnector.RootNode, StringComparison.OrdinalIgnoreCase) == 0).Remove();

        _connectors.RemoveAll(conn => true);

        Connectors = null;
    }
}
