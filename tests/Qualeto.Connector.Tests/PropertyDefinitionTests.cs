/*
 * Exercises the Validate method of the string, integer, boolean, binary, credential, connection
 * string and OAuth2 property definitions. Each test builds a definition under one fixed Guid,
 * validates good and bad values, and checks the error messages or the Property each error carries.
 * A plain value reports the definition's Guid as its Property; a composite value reports the Guid
 * followed by the name of the failing field, so callers can point at that field.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Qualeto.Connector.Connections;
using Qualeto.Types;
using Qualeto.Types.Connections;
using Xunit;

namespace Qualeto.Connector.Tests
{
    public class PropertyDefinitionTests
    {
        /// <summary>
        /// A fixed Guid lets the expected Property strings below be built from Id.
        /// </summary>
        private static readonly Guid Id = Guid.Parse("48ABCE5F-6904-41CF-B23A-1168D5CDDF0A");

        /// <summary>
        /// Keeps the messages in the order they were reported, so comparing arrays checks that
        /// order as well.
        /// </summary>
        private static string[] Messages(IValidationErrors errors) => errors.Errors.Select(e => e.ErrorMessage).ToArray();

        [Fact]
        public void StringChecksRequiredLengthPatternAndCustomValidator()
        {
            var server = new StringPropertyDefinition(Id, "Server", "Server", "Host name", PropertyScope.Global,
                maxLength: 12, validator: new Regex("^[a-z.]+$"));

            Assert.Empty(server.Validate("archive.lan").Errors);
            // A blank value counts as missing, yet the pattern still runs on it, so both errors
            // come back, with "Required value" first.
            Assert.Equal(new[] { "Required value", "Value does not match expected format: ^[a-z.]+$" }, Messages(server.Validate(" ")));
            // "archive.example" has 15 characters and matches the pattern, so the only error is
            // the one for exceeding 12.
            Assert.Equal(new[] { "Value exceeds maximum length: 12" }, Messages(server.Validate("archive.example")));
            // The error's Property is the definition's Guid string, not the display name "Server".
            Assert.Equal(Id.ToString(), server.Validate("").Errors[0].Property);

            // Once CustomValidator is set, a value that passes the built-in checks reports only
            // what the custom validator returns.
            server.CustomValidator = v => { var e = ValidationErrors.New(); e.Add("Server", "Not allowed"); return e; };
            Assert.Equal(new[] { "Not allowed" }, Messages(server.Validate("archive.lan")));
        }

        [Fact]
        public void IntegerChecksPresenceAndRange()
        {
            // The range message below shows that 1 and 65535 are the bounds.
            var port = new IntegerPropertyDefinition(Id, "Port", "Port", "Port", PropertyScope.Global, true, 1, 65535, 8443);

            Assert.Empty(port.Validate(8443).Errors);
            Assert.Equal(new[] { "Required value" }, Messages(port.Validate(null)));
            // 70000 is above 65535, so the only error is the range error, with both bounds in its
            // text.
            Assert.Equal(new[] { "Value out of range: 1...65535" }, Messages(port.Validate(70000)));
        }

        [Fact]
        public void BooleanBinaryAndCredentialRejectMissingValuesOnlyWhenRequired()
        {
            // When the flag is left out, the definition requires a value, so null gives one error;
            // passing false on the next line makes null acceptable.
            Assert.Single(new BooleanPropertyDefinition(Id, "Flag", "Flag", "", PropertyScope.Global).Validate(null).Errors);
            Assert.Empty(new BooleanPropertyDefinition(Id, "Flag", "Flag", "", PropertyScope.Global, false).Validate(null).Errors);
            // A binary definition with default arguments also requires a value, and one byte is
            // enough to satisfy it.
            Assert.Single(new BinaryPropertyDefinition(Id, "Cert", "Cert", "", PropertyScope.Global).Validate(null).Errors);
            Assert.Empty(new BinaryPropertyDefinition(Id, "Cert", "Cert", "", PropertyScope.Global).Validate(new byte[] { 1 }).Errors);

            var credentials = new CredentialPropertyDefinition(Id, "Credentials", "Credentials", "", PropertyScope.Global);
            Assert.Empty(credentials.Validate(new NetworkCredential("scan", "secret")).Errors);
            // A blank user name gives exactly one error, keyed to "<Guid>.UserName".
            Assert.Equal(Id + ".UserName", credentials.Validate(new NetworkCredential(" ", "secret")).Errors.Single().Property);
        }

        [Fact]
        public void ConnectionStringRejectsEmptyAndMalformedValues()
        {
            // The pattern accepts one or more key=value pairs separated by semicolons. "just text"
            // has no '=', so it fails with a single error.
            var database = new ConnectionStringPropertyDefinition(Id, "Database", "Database", "", PropertyScope.ConnectionPrivate,
                validator: new Regex(@"^(\s*\w+\s*=[^;]*;?)+$"));

            Assert.Empty(database.Validate(new ConnectionString("Server=db;Database=scans", false)).Errors);
            Assert.Single(database.Validate(new ConnectionString("just text", false)).Errors);
            // A null connection string gives "Required value" as its first error.
            Assert.Equal("Required value", database.Validate(new ConnectionString(null, true)).Errors.First().ErrorMessage);
        }

        [Fact]
        public void OAuth2ChecksTheFieldsOfTheChosenGrant()
        {
            var oauth = new OAuth2PropertyDefinition(Id, "OAuth2", "OAuth2", "");

            var password = new OAuth2Parameters { GrantType = GrantType.Password, UserName = "scan" };
            // A password grant that has only a user name reports Password, AccessToken and
            // AccessTokenSecret in this order. The client-credentials value below has ClientId,
            // token and secret set, and passes.
            Assert.Equal(new[] { Id + ".Password", Id + ".AccessToken", Id + ".AccessTokenSecret" },
                oauth.Validate(password).Errors.Select(e => e.Property));

            var client = new OAuth2Parameters { GrantType = GrantType.ClientCredentials, ClientId = "app", AccessToken = "t", AccessTokenSecret = "s" };
            Assert.Empty(oauth.Validate(client).Errors);
        }
    }
}
