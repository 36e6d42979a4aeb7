/*
 * One validation failure: the property it concerns and its message.
 */
namespace Qualeto.Types
{
    public interface IValidationError
    {
        string Property { get; }
        string ErrorMessage { get; }
    }
}
