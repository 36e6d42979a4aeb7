/*
 * Holds minimal in-memory versions of the connection, property description and connection list
 * interfaces for tests. Connection and PropertyDescription only keep what is assigned to them.
 * ConnectionList is a plain List whose Connections view follows later additions. All of
 * ConnectionList's other members throw NotSupportedException, so a validator that reaches one of
 * them fails the test in a visible way.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Qualeto.Settings.Interfaces;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Tests
{
    // Plain in-memory connection and description, as a settings store (Qualeto.Settings.Sql) would hand them to the validators.
    public class Connection : IConnectorConnection
    {
        public bool? Status { get; set; }
        public Guid ConnectionId { get; set; }
        public string ConnectionState { get; set; }
        public string ErrorMessage { get; set; }
        public bool? WillRemove { get; set; }
        public string Id { get; set; }
        public Guid ConnectorId { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public int MaxConnections { get; set; }
        /// <summary>
        /// Returns null rather than an empty collection, so any code reading it must allow for
        /// null.
        /// </summary>
        public ReadOnlyCollection<IConnectionPropertyDescription> PropertyDescriptions => null;
        /// <summary>
        /// Adding a description is not supported; it always throws.
        /// </summary>
        public IConnectionPropertyDescription AddPropertyDescription(IConnectionPropertyDescription propertyDescription) => throw new NotSupportedException();
    }

    public class PropertyDescription : IConnectionPropertyDescription
    {
        public Guid PropertyId { get; set; }
        public Guid DefinitionId { get; set; }
        public string Description { get; set; }
        public string Name { get; set; }
        public PropertyType PropertyType { get; set; }
    }

    public class ConnectionList : List<IConnectorConnection>, IConnectorConnections
    {
        /// <summary>
        /// AsReadOnly wraps the list without copying it, so items added after this call still
        /// appear.
        /// </summary>
        public ReadOnlyCollection<IConnectorConnection> Connections => AsReadOnly();
        /// <summary>
        /// Every member from here to the end throws; only the List contents and Connections are
        /// usable.
        /// </summary>
        public bool RemoveConnection(IConnectorConnection connection) => throw new NotSupportedException();
        public void RemoveAllConnections() => throw new NotSupportedException();
        public IConnectorConnection AddConnection(IConnectorConnection connection) => throw new NotSupportedException();
        public bool Save(bool ignoreValidationErrors) => throw new NotSupportedException();
        public IEnumerable<IConnectionPropertyDescription> GetUserPropertyDescriptions(IConnectorConnection connection) => throw new NotSupportedException();
        public ReadOnlyCollection<IConnectionProperty> GetUserConnectionProperties(IConnectorConnection connection) => throw new NotSupportedException();
        public IEnumerable<IPropertyDefinition> GetConnectionPropertyDefinitions(IConnectorConnection connection) => throw new NotSupportedException();
        public T GetConnectionPropertyValue<T>(IConnectorConnection connection, IPropertyDefinition propertyDefinition) => throw new NotSupportedException();
    }
}
