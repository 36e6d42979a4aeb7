/*
 * Scope of a property value: per connection, per user, global, or secret.
 */
namespace Qualeto.Types.Connections
{
    public enum PropertyScope
    {
        ConnectionPrivate = 0,
        ConnectionPublic = 1,
        UserPrivate = 2,
        UserPublic = 3,
        Global = 4,
        Secret = 5
    }
}
