/*
 * Collection of validation failures that is changed through its methods but read as a read-only
 * list; an error can be added whole or built from a property and message, with an optional owner.
 */
using System.Collections.ObjectModel;

namespace Qualeto.Types
{
    public interface IValidationErrors
    {
        ReadOnlyCollection<IValidationError> Errors { get; }
        void Clear();
        void Add(IValidationError error);
        IValidationError Add(string owner, string property, string errorMessage);
        IValidationError Add(string property, string errorMessage);
    }
}
