/*
 * Exposes a connector's identifier and an API version that may be null.
 */
namespace Qualeto.Connectors;

public interface IQualetoConnectorMetadata
{
    #region Instance Properties

    string? ApiVersion { get; }
    string Guid { get; }

    #endregion
}
