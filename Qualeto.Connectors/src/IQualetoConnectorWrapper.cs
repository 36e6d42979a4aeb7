/*
 * Pairs a connector instance and an icon resource, either of which may be null, with a non-null
 * identifier string.
 */
using Qualeto.Connector;

namespace
    Qualeto.Connectors;

public interface IQualetoConnectorWrapper
{
    #region Instance Properties

    IQualetoConnector? Connector { get; }
    string Guid { get; }
    IQualetoResource? Resource { get; }

    #endregion
}
