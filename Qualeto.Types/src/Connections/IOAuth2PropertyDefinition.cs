/*
 * Definition contract for OAuth2 parameter properties, which refer to their credential and
 * refresh-token properties by Guid id.
 */
using System;

namespace Qualeto.Types.Connections
{
    public interface IOAuth2PropertyDefinition : IPropertyDefinition<OAuth2Parameters>
    {
        AllowedGrantTypes AllowedGrantTypes { get; }
        string AuthorizationUrlSuffix { get; }
        Guid CredentialPropertyId { get; }
        Guid RefreshTokenPropertyId { get; }
    }
}
