/*
 * Typed layer over the base definition, adding a typed default, validation, and a settable custom
 * validator.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Qualeto.Types.Connections
{
    public interface IPropertyDefinition<T> : IPropertyDefinition
    {
        Func<T, IValidationErrors> CustomValidator { get; set; }
        T DefaultValue { get; }

        IValidationErrors Validate(T value);
    }
}
