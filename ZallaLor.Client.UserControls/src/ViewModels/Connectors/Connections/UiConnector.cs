using ZallaLor.Client.Ui.Common.ViewModels;
using System;
using Qualeto.Connectors;
using Qualeto.Types;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
  /// <summary>
  /// Pairs a connector wrapper with its connections interface for display in the connector list.
  /// </summary>
  public class UiConnector : ViewModelBase
  {
    private readonly IQualetoConnectorWrapper _connectorWrapper;
    private readonly IQualetoConnections _connections;

    /// <summary>
    /// Consolidates a connector wrapper with the connection interface
    /// </summary>
    /// <param name="connectorWrapper"></param>
    /// <param name="connections"></param>
    public UiConnector(IQualetoConnectorWrapper connectorWrapper, IQualetoConnections connections) : base(null)
    {

      if (connectorWrapper == null)
      {
        throw new ArgumentNullException(nameof(connectorWrapper));
      }

      _connectorWrapper = connectorWrapper;
      _connections = connections;
      // The lowercased name is taken once here; LoadConnections compares against
      // ConnectorWrapper.Guid ignoring case, so both agree.
      Name = _connectorWrapper.Guid.ToLower();
    }

    public IQualetoConnectorWrapper ConnectorWrapper
    {
      get
      {
        return _connectorWrapper;
      }
    }

    public IQualetoConnections Connections
    {
      get
      {
        return _connections;
      }
    }

    public string Name { get; }
  }
}
