using Qualeto.Types;

namespace Qualeto.CSCommon.Types.Interfaces
{
    /// <summary>
    /// Defines the validator.
    /// </summary>
    public interface IValidator
    {
        /// <summary>
        /// Gets the validation errors.
        /// </summary>
        /// <value>The validation errors</value>
        IValidationErrors ValidationErrors { get; }

        /// <summary>
        /// Return true, if the object contains valid data; false otherwise.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c></value>
        bool IsValid { get; }

        /// <summary>
        /// Copy the validation errors.
        /// </summary>
        /// <param name="validationErrors">The validation errors</param>
        void CopyValidationErrors(IValidationErrors validationErrors);
    }
}
