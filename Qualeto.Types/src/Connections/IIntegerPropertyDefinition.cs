/*
 * Definition contract for nullable integer properties, bounded by minimum and maximum values.
 */
namespace Qualeto.Types.Connections
{
    public interface IIntegerPropertyDefinition : IPropertyDefinition<int?>
    {
        int MaxValue { get; set; }
        int MinValue { get; set; }
    }
}
