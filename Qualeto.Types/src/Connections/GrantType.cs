/*
 * Names one grant type; unlike the flag set, it also includes Password.
 */
namespace Qualeto.Types.Connections
{
    public enum GrantType
    {
        None,
        AuthorizationCode,
        ClientCredentials,
        Password
    }
}
