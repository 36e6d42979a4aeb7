namespace Qualeto.Types
{
    /// <summary>
    /// Marks the contracts of the settings objects, so collections of them can be validated together.
    /// </summary>
    public interface IInterface
    {
    }
}
