using System.Collections.Generic;
using System.Collections.ObjectModel;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Interfaces
{
    /// <summary>
    /// Represents a collection of the connections of some components.
    /// </summary>
    public interface IConnectorConnections : IEnumerable<IConnectorConnection>
    {
        /// <summary>
        /// The collection of connections.
        /// </summary>
        ReadOnlyCollection<IConnectorConnection> Connections { get; }

        /// <summary>
        /// Remove a connection from the collection.
        /// </summary>
        bool RemoveConnection(IConnectorConnection connection);

        /// <summary>
        /// Remove all connections from the collection.
        /// </summary>
        void RemoveAllConnections();

        /// <summary>
        /// Adds a new connection to the collection.
        /// </summary>
        IConnectorConnection AddConnection(IConnectorConnection connection);

        /// <summary>
        /// Save the connections in the underlying storage.
        /// </summary>
        /// <param name="ignoreValidationErrors">True if bypass the validation.</param>
        bool Save(bool ignoreValidationErrors);

        /// <summary>
        /// Get user connection property descriptions
        /// </summary>
        IEnumerable<IConnectionPropertyDescription> GetUserPropertyDescriptions(IConnectorConnection connection);

        /// <summary>
        /// Get user connection properties
        /// </summary>
        ReadOnlyCollection<IConnectionProperty> GetUserConnectionProperties(IConnectorConnection connection);

        /// <summary>
        /// Get connection property definitions
        /// </summary>
        IEnumerable<IPropertyDefinition> GetConnectionPropertyDefinitions(IConnectorConnection connection);

        /// <summary>
        /// Get connection property value
        /// </summary>
        T GetConnectionPropertyValue<T>(IConnectorConnection connection, IPropertyDefinition propertyDefinition);
    }
}
