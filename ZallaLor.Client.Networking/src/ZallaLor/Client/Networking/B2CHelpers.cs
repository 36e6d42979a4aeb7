using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.IdentityModel;
using Microsoft.IdentityModel.Protocols;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using Microsoft.Identity.Client;
using Microsoft.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Security.Claims;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Threading;
using ZallaLor.Client.Networking.Dtos;
using ZallaLor.Client.Networking.Exceptions;
using ZallaLor.Client.Networking.Interfaces;
using ZallaLor.Client.Networking.Properties;

namespace ZallaLor.Client.Networking
{
    /// <summary>
    /// Azure B2C Helper functions
    /// </summary>
    public class B2CHelpers
    {
        /// <summary>
        /// The first entry doubles as the client id passed to PublicClientApplication, so
        /// reordering this array changes which application signs in.
        /// </summary>
        private static readonly string[] ValidAudiences =
        {
            "7790680b-49b6-4da7-a613-0ecb798e6956"
        };

        private static readonly string[] ApiScopes =
            new[] { "https://zenrovo.onmicrosoft.com/vision/access-managment.read"};

        /// <summary>
        /// Validate appends the OpenID discovery path to this value, so it must not end with a
        /// slash.
        /// </summary>
        private static readonly string Authority =
            String.Format("{0}{1}{2}", "https://zenrovo.b2clogin.com/zenrovo.onmicrosoft.com/", "b2c_1_zallalor", "/v2.0");

        public static event StatusUpdateEventHandler? StatusUpdate;

        /// <summary>
        /// Created with the shared cache from TokenCacheHelper, so silent sign-in can reuse tokens
        /// from earlier runs.
        /// </summary>
        private static IPublicClientApplication? _publicClientApp;
        private static IPublicClientApplication PublicClientApp => _publicClientApp ??= CreatePublicClientApp();
        private static string? _redirectUrl;

        public static string? Token { get; private set; }
        public static string? UserName { get; private set; }

        /// <summary>
        /// Sets the redirect URL of the sign-in; the application is built again with it on next use.
        /// </summary>
        public static void SetRedirectUrl(string redirectUrl)
        {
            _redirectUrl = redirectUrl;
            _publicClientApp = null;
        }

        private static IPublicClientApplication CreatePublicClientApp()
        {
            PublicClientApplicationBuilder builder = PublicClientApplicationBuilder.Create(ValidAudiences[0]).WithB2CAuthority(Authority);
            // MSAL takes only an absolute URI; a bare application name keeps MSAL's default redirect.
            IPublicClientApplication app = (Uri.TryCreate(_redirectUrl, UriKind.Absolute, out _) ? builder.WithRedirectUri(_redirectUrl) : builder).Build();
            TokenCacheHelper.GetUserCache(app.UserTokenCache);
            return app;
        }

        /// <summary>
        /// Signs a user into the web api
        /// </summary>
        public static async Task SignIn()
        {
            OnStatusUpdate(Resources.RetrievingAccounts);

            // get all accounts available to this application
            IEnumerable<IAccount> accounts = await PublicClientApp.GetAccountsAsync();

            OnStatusUpdate(Resources.AcquiringToken);

            // Null only if neither acquisition path returns a result; any other failure propagates
            // as an MSAL exception rather than B2CLoginException.
            AuthenticationResult? authResult = null;
            try
            {
                // get the token
                // if the user signed in before this will not prompt for the email
                // and simply grab the token from cache
                authResult = await PublicClientApp.AcquireTokenSilent(ApiScopes, accounts.FirstOrDefault()).ExecuteAsync();
            }
            catch (MsalUiRequiredException)
            {
                // A MsalUiRequiredException happened on AcquireTokenSilent.
                // This indicates you need to call AcquireTokenInteractive to acquire a token

                // get the token
                // will prompt for email
                authResult = await PublicClientApp.AcquireTokenInteractive(ApiScopes).ExecuteAsync();
            }

            if (authResult == null)
            {
                throw new B2CLoginException(Resources.AuthenticationFailed);
            }

            OnStatusUpdate(Resources.ValidatingToken);
            // Validation runs before Token is stored, so a rejected token never becomes visible
            // through Token.
            Validate(authResult.IdToken);
            B2CHelpers.Token = authResult.IdToken;
            OnStatusUpdate(Resources.SignInSuccessful);
            // UserName is read from the already validated token; it stays null when the token
            // carries no email claim.
            B2CHelpers.UserName = GetUser(B2CHelpers.Token);
        }

        /// <summary>
        /// Validates a jwt token
        /// </summary>
        /// <param name="token">jwt</param>
        /// <exception cref="B2CLoginException"></exception>
        public static void Validate(string token)
        {
            try
            {
                OpenIdConnectConfigurationRetriever configurationRetriever = new OpenIdConnectConfigurationRetriever();
                // Blocks on the async discovery fetch; each call builds a new manager and so
                // downloads the signing keys again.
                OpenIdConnectConfiguration configurationManager = new ConfigurationManager<OpenIdConnectConfiguration>(Authority + "/.well-known/openid-configuration", configurationRetriever).GetConfigurationAsync().Result;

                TokenValidationParameters validationParameters = new TokenValidationParameters
                {
                    ValidateAudience = true,
                    ValidAudiences = ValidAudiences,
                    ValidateIssuer = true,
                    ValidIssuer = configurationManager.Issuer,
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKeys = configurationManager.SigningKeys,
                    ValidateLifetime = true,
                    // Token Lifespan Grace period 0
                    ClockSkew = TimeSpan.Zero
                };

                new JwtSecurityTokenHandler().ValidateToken(token, validationParameters, out SecurityToken? validatedToken);
            }
            catch (Exception ex)
            {
                // Only the message is kept, so the original exception type and stack trace are
                // lost to callers.
                throw new B2CLoginException(ex.Message);
            }
        }

        /// <summary>
        /// Registers this client with the cloud service under the signed-in user's token; returns the registration
        /// code the service gives. The service's client record holds the name and description only.
        /// </summary>
        public static Task<string> CreateRegistration(string name, string description, string version, CancellationToken cancellationToken)
        {
            return CloudHelpers.RegisterClientAsync(name, description, Token ?? string.Empty, cancellationToken);
        }

        /// <summary>
        /// Reports the registration code through StatusUpdate (this library has no windows of its own).
        /// </summary>
        public static void ShowRegistrationResults(string registrationCode)
        {
            OnStatusUpdate(registrationCode);
        }

        private static string? GetUser(string jwtToken)
        {
            // Read the token
            JwtSecurityTokenHandler handler = new JwtSecurityTokenHandler();
            if (!handler.CanReadToken(jwtToken))
            {
                throw new NotConfiguredException("Invalid Jwt Token");
            }

            // Get the email address
            Claim? claim = handler.ReadJwtToken(jwtToken).Claims.SingleOrDefault(c => string.Compare(c.Type, ClaimTypes.Email, StringComparison.OrdinalIgnoreCase) == 0);
            return claim?.Value;
        }

        private static void OnStatusUpdate(string message)
        {
            // Copied to a local so a handler removed on another thread between the null check and
            // the call cannot cause a null reference.
            StatusUpdateEventHandler? e = StatusUpdate;
            e?.Invoke(null, message);
        }
    }
}
