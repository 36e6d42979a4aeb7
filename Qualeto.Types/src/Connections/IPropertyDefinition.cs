/*
 * Non-generic base contract for connection property definitions, so callers can read metadata and
 * an untyped default value without knowing the property's value type.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Qualeto.Types.Connections
{
    public interface IPropertyDefinition
    {
        string Description { get; }
        string DisplayName { get; }
        Guid Id { get; }
        bool IsRequired { get; set; }
        string Name { get; }
        PropertyScope Scope { get; }
        PropertyType Type { get; }

        object GetDefaultValue();
    }
}
