/*
 * Describes one configured connector entry: its identifiers, instance name, version, error
 * handling flags and a settings string, on top of the IInterface and IStatus members.
 */
using Qualeto.Types;

namespace Qualeto.Connectors;

public interface IConnector : IInterface, IStatus
{
    string? ConnectorVersion { get; set; }
    bool? ContinueOnError { get; set; }
    string? Guid { get; set; }
    string? InstanceGuid { get; set; }
    string InstanceName { get; set; }
    bool? IsExceptionHandler { get; set; }
    string Name { get; set; }
    string? Settings { get; set; }
}
