/*
 * Defines an ordered list of connectors that callers see only as a read-only collection, with
 * changes made through the add, move, swap and remove methods, plus an XML root element and an
 * optional metadata flag.
 */
using Qualeto.Types;
using System.Collections.ObjectModel;
using System.Xml.Linq;

namespace Qualeto.Connectors{
    public interface IConnectors : IInterface
    {
        ReadOnlyCollection<IConnector> Connectors { get; }

        bool? StoreMetadata { get; set; }

        IConnector AddConnector(IConnector connector);

        void MoveConnector(int fromPosition, int toPosition);

        bool RemoveConnector(IConnector connector);

        void RemoveAllConnectors();

        XElement RootElement { get; set; }

        void SwapConnectors(int index1, int index2);
    }
}
