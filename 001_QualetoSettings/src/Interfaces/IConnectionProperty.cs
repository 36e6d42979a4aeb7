using System;
using Qualeto.Types;

namespace Qualeto.Settings.Interfaces
{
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
