using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Qualeto.Types;

/// <summary>
/// Represents a base class for a collection of validation errors where there are more than one validation error.
/// </summary>
public class ValidationErrors : IValidationErrors
{
    #region Fields
    
    private readonly List<IValidationError> _errors = new List<IValidationError>();

    #endregion
    
    #region Properties

    /// <inheritdoc />
    public ReadOnlyCollection<IValidationError> Errors { get; }

    #endregion
    
    #region Constructors

    /// <summary>
    /// Default constructor.
    /// </summary>
    public ValidationErrors()
    {
        Errors = new ReadOnlyCollection<IValidationError>(_errors);
    }

    #endregion
    
    #region Methods
        
    /// <inheritdoc />
    public void Clear()
    {
        _errors.Clear();
    }
    
    /// <summary>
    /// Adds the error.
    /// </summary>
    /// <param name="owner">The owner of this validation error.</param>
    /// <param name="property">A property identifier.</param>
    /// <param name="errorMessage">An exception message.</param>
    /// <returns>Returns a new validation error.</returns>
    public IValidationError Add(string owner, string property, string errorMessage)
    {
        var error = new ValidationError(string.IsNullOrEmpty(owner) ? property : owner + " => " + property, errorMessage);
        _errors.Add(error);
        return error;
    }

    /// <summary>
    /// Adds the error.
    /// </summary>
    /// <param name="property">A property identifier.</param>
    /// <param name="errorMessage">An exception message.</param>
    /// <returns>Returns a new validation error.</returns>
    public IValidationError Add(string property, string errorMessage)
    {
        return Add(null, property, errorMessage);
    }

    /// <summary>
    /// Adds the error.
    /// </summary>
    /// <param name="error">Validation error.</param>
    public void Add(IValidationError error)
    {
        _errors.Add(error);
    }

    #endregion
    
    #region Factory

    /// <summary>
    /// Returns a default implementation of the <see cref="IValidationErrors"/> interface.
    /// </summary>
    public static IValidationErrors New() => new ValidationErrors();
        
    #endregion
}
