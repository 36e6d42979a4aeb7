/*
 * Tests how OAuth2Parameters builds the authorization-code URL and how ValidationErrors names the
 * properties of its errors.
 */
using Qualeto.Types;
using Qualeto.Types.Connections;
using Xunit;

namespace Qualeto.Types.Tests
{
    public class OAuth2ParametersTests
    {
        [Fact]
        public void AuthorizationCodeUrlCarriesClientRedirectScopeStateAndSuffix()
        {
            var parameters = new OAuth2Parameters
            {
                AuthorizationEndpoint = "https://login.example/authorize",
                ClientId = "client-1",
                RedirectUri = "http://localhost:29159/",
                Scope = "files read",
                Resource = null
            };

            // A null Resource adds no parameter, and the suffix is appended as given; the redirect
            // URI is percent-encoded (":" to %3A, "/" to %2F) and the space in the scope to %20.
            var url = parameters.GetAuthorizationCodeUrl(suffix: "&prompt=consent");

            Assert.Equal("https://login.example/authorize?response_type=code&client_id=client-1"
                         + "&redirect_uri=http%3A%2F%2Flocalhost%3A29159%2F&scope=files%20read&prompt=consent", url);
            // The state goes after the scope, encoded: "+" to %2B, "/" to %2F, "=" to %3D.
            Assert.EndsWith("&scope=files%20read&state=a%2Bb%2F%3D", parameters.GetAuthorizationCodeUrl("a+b/="));
        }
    }

    public class ValidationErrorsTests
    {
        [Fact]
        public void OwnerPrefixesThePropertyAndClearEmpties()
        {
            var errors = ValidationErrors.New();

            // The three-argument Add joins owner and property as "Connection => Name"; the
            // two-argument form keeps the property as given.
            var error = errors.Add("Connection", "Name", "Required value");
            errors.Add("Port", "Out of range");

            Assert.Equal("Connection => Name", error.Property);
            Assert.Equal(new[] { "Connection => Name", "Port" }, new[] { errors.Errors[0].Property, errors.Errors[1].Property });
            errors.Clear();
            Assert.Empty(errors.Errors);
        }
    }
}
