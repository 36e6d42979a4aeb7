namespace Qualeto.Types;

/// <summary>
/// Represents a base class for validation errors.
/// </summary>
public class ValidationError : IValidationError
{
    #region Constructors

    /// <summary>
    /// Constructs a new validation error.
    /// </summary>
    /// <param name="property">A property identifier.</param>
    /// <param name="errorMessage">An error message.</param>
    public ValidationError(string property, string errorMessage)
    {
        Property = property;
        ErrorMessage = errorMessage;
    }

    #endregion

    #region Properties
    
    /// <inheritdoc />
    public string Property { get; }
    
    /// <inheritdoc />
    public string ErrorMessage { get; }

    #endregion
}
