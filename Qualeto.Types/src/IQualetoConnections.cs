using System.Collections.Generic;
using Qualeto.Types.Connections;

namespace Qualeto.Types
{
    /// <summary>
    /// A component (a connector) whose connections are described by these property definitions.
    /// </summary>
    public interface IQualetoConnections
    {
        IReadOnlyCollection<IPropertyDefinition> ConnectionPropertyDefinitions { get; }
    }
}
