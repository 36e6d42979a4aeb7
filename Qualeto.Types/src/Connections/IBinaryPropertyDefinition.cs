namespace Qualeto.Types.Connections
{
    /// <summary>
    /// Raw bytes setting; only presence is checked.
    /// </summary>
    public interface IBinaryPropertyDefinition : IPropertyDefinition<byte[]>
    {
    }
}
