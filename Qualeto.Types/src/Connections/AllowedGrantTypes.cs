/*
 * Flag set of the OAuth2 grant types a property permits; Default and Any both combine all three
 * flags.
 */
using System;

namespace Qualeto.Types.Connections
{
    [Flags]
    public enum AllowedGrantTypes
    {
        None = 1,
        AuthorizationCode = 2,
        ClientCredentials = 4,
        Default = None | AuthorizationCode | ClientCredentials,
        Any = Default
    }
}
