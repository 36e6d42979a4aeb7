/*
 * Kinds of property value, numbered from 1, so the default zero matches no kind.
 */
namespace Qualeto.Types.Connections
{
    public enum PropertyType
    {
        Binary = 1,
        Boolean,
        ConnectionString,
        Credential,
        Integer,
        Picklist,
        String,
        OAuth2,
        OAuth2TokenInfo
    }
}
