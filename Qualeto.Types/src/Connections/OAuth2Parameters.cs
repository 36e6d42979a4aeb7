using System;

namespace Qualeto.Types.Connections;

/// <summary>
/// Represents parameters of the OAuth2 protocol.
/// </summary>
public class OAuth2Parameters
{
    #region Properties

    /// <summary>
    /// Gets or sets the authorization address.
    /// </summary>
    public string? AuthorizationEndpoint { get; set; }

    /// <summary>
    /// Gets or sets the client identifier.
    /// </summary>
    public string? ClientId { get; set; }

    /// <summary>
    /// Gets or sets the client secret.
    /// </summary>
    public string? ClientSecret { get; set; }
    
    /// <summary>
    /// Gets or sets the grant type.
    /// </summary>
    public GrantType GrantType { get; set; }

    /// <summary>
    /// Gets or sets the redirect address.
    /// </summary>
    public string? RedirectUri { get; set; }

    /// <summary>
    /// Gets or sets the resource.
    /// </summary>
    public string? Resource { get; set; }

    /// <summary>
    /// Gets or sets the scope.
    /// </summary>
    public string? Scope { get; set; }

    /// <summary>
    /// Gets or sets the token end point address.
    /// </summary>
    public string? TokenEndpoint { get; set; }

    /// <summary>
    /// Gets or sets the user name of the password grant.
    /// </summary>
    public string? UserName { get; set; }

    /// <summary>
    /// Gets or sets the password of the password grant.
    /// </summary>
    public string? Password { get; set; }

    /// <summary>
    /// Gets or sets the access token.
    /// </summary>
    public string? AccessToken { get; set; }

    /// <summary>
    /// Gets or sets the access token secret.
    /// </summary>
    public string? AccessTokenSecret { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// Returns a URL that is used to request the authorization code.
    /// </summary>
    /// <param name="state">An optional state.</param>
    /// <param name="suffix">An optional URL suffix to append at the end.</param>
    public string? GetAuthorizationCodeUrl(string? state = null, string? suffix = null)
    {
        var v = AuthorizationEndpoint + "?response_type=code&client_id=" + ClientId + "&redirect_uri=" + Uri.EscapeDataString(RedirectUri!);

        if (!string.IsNullOrEmpty(Resource))
        {
            v += "&resource=" + Uri.EscapeDataString(Resource);
        }

        if (!string.IsNullOrEmpty(Scope))
        {
            v += "&scope=" + Uri.EscapeDataString(Scope);
        }

        if (!string.IsNullOrEmpty(state))
        {
            v += "&state=" + Uri.EscapeDataString(state);
        }
        
        if (!string.IsNullOrEmpty(suffix))
        {
            v += "&" + suffix.TrimStart('&');
        }

        return v;
    }    

    #endregion
}
