/*
 * Definition contract for connection-string properties, adding a maximum length and a regex check.
 */
using System.Text.RegularExpressions;

namespace Qualeto.Types.Connections
{
    public interface IConnectionStringPropertyDefinition : IPropertyDefinition<ConnectionString>
    {
        int MaxLength { get; set; }
        Regex Validator { get; set; }
    }
}
