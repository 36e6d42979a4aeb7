using System;
using Qualeto.Types;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Interfaces
{
    /// <summary>
    /// This interface describes the connection property description
    /// </summary>
    public interface IConnectionPropertyDescription : IInterface
    {
        /// <summary>
        /// The unique identifier of this property
        /// </summary>
        Guid PropertyId { get; }

        /// <summary>
        /// The identifier of the property definition this description belongs to
        /// </summary>
        Guid DefinitionId { get; }
                
        /// <summary>
        /// The description of the property
        /// </summary>
        string Description { get; set; }
      
        /// <summary>
        /// The property name
        /// </summary>
        string Name { get; set; }
        
        /// <summary>
        /// The property type
        /// </summary>
        PropertyType PropertyType { get; set; }
    }
}
