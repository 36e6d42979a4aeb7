/*
 * Definition contract for string properties, with length and regex limits and the editor buttons
 * to show.
 */
using System.Text.RegularExpressions;

namespace Qualeto.Types.Connections
{
    public interface IStringPropertyDefinition : IPropertyDefinition<string>
    {
        int MaxLength { get; set; }
        PropertyButtons ShowButtons { get; }
        Regex Validator { get; set; }
    }
}
