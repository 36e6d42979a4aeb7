using System;
using System.Collections.ObjectModel;
using Qualeto.Types;

namespace Qualeto.Settings.Interfaces
{
    /// <summary>
    /// This interface describes the connection information.
    /// </summary>
    public interface IConnectorConnection : IStatus, IInterface
    {
        /// <summary>
        /// The connection ID
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// The unique identifier of the connection; an empty Guid makes the connection invalid
        /// </summary>
        Guid ConnectionId { get; set; }

        /// <summary>
        /// The state of the connection as last reported
        /// </summary>
        string ConnectionState { get; set; }

        /// <summary>
        /// The error message of the last failed use of the connection
        /// </summary>
        string ErrorMessage { get; set; }

        /// <summary>
        /// True if the connection is to be removed on the next save
        /// </summary>
        bool? WillRemove { get; set; }

        /// <summary>
        /// The associated connector ID
        /// </summary>
        Guid ConnectorId { get; set; }

        /// <summary>
        /// The description of the connection
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// The connection name
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The maximum number of the connections
        /// </summary>
        int MaxConnections { get; set; }

        /// <summary>
        /// Get property descriptions of the connection
        /// </summary>
        ReadOnlyCollection<IConnectionPropertyDescription> PropertyDescriptions { get; }

        /// <summary>
        /// Add a new property description to the connection being configured
        /// </summary>
        IConnectionPropertyDescription AddPropertyDescription(IConnectionPropertyDescription propertyDescription);
    }
}
