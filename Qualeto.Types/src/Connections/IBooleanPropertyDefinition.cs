namespace Qualeto.Types.Connections
{
    /// <summary>
    /// Yes/no setting; null means no value was given.
    /// </summary>
    public interface IBooleanPropertyDefinition : IPropertyDefinition<bool?>
    {
    }
}
