using System;
using Qualeto.Types;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Interfaces
{
    /// <summary>
    /// The stored form of a connection property: its encrypted value and where it belongs
    /// </summary>
    public interface IConnectionProperty
    {
        /// <summary>
        /// The key of the stored property (connection and property identifiers)
        /// </summary>
        byte[] Id { get; }

        /// <summary>
        /// The stored (encrypted) value
        /// </summary>
        byte[] Value { get; }

        Guid ConnectorId { get; }

        Guid PropertyId { get; }

        PropertyType Type { get; set; }

        string Name { get; set; }

        int Ordinal { get; set; }

        /// <summary>
        /// The connection that owns the property
        /// </summary>
        object ConnectionPropertyId { get; set; }

        /// <summary>
        /// Get the property value as object
        /// </summary>
        object GetValue();
    }

    /// <summary>
    /// This interface describes the connection property
    /// </summary>
    public interface IConnectionProperty<out T> : IConnectionProperty, IInterface
    {
        /// <summary>
        /// Get the property value
        /// </summary>
        T GetValue(Guid connectorId, Guid propertyId);
    }
}
