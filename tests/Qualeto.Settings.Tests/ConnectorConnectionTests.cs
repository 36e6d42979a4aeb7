/*
 * Tests the settings side of connector connections. ConnectorConnection.Create copies a connection
 * into a new instance of a given type, and the defaults fill in unset values. Validators are
 * checked for a single connection, for a list that skips entries marked for removal, and for a
 * property description. Valid() builds a connection that passes; each failing case drops one of
 * its required values. ErrorsOf turns a validator into its list of messages.
 */
using System;
using System.Linq;
using Qualeto.Settings.Classes;
using Qualeto.Settings.Defaults;
using Qualeto.Settings.Validation;
using Xunit;

namespace Qualeto.Settings.Tests
{
    public class ConnectorConnectionTests
    {
        /// <summary>
        /// Status, a non-empty ConnectionId and Description are the values the validator requires.
        /// </summary>
        private static Connection Valid() => new Connection
        {
            Status = true, ConnectionId = Guid.NewGuid(), Description = "Archive", ConnectionState = "Connected", ErrorMessage = "none"
        };

        [Fact]
        public void CreateCopiesTheConnectionIntoANewInstanceOfTheType()
        {
            var source = Valid();
            source.WillRemove = true;
            source.Id = "c-1";
            source.ConnectorId = Guid.NewGuid();
            source.Name = "Main";
            source.MaxConnections = 3;

            // Every field set on source, including WillRemove and MaxConnections, must reappear on
            // the new instance.
            var copy = ConnectorConnection.Create(typeof(Connection), source);

            Assert.IsType<Connection>(copy);
            Assert.NotSame(source, copy);
            Assert.Equal(new object[] { source.ConnectionId, "Connected", "none", "Archive", true, "c-1", source.ConnectorId, "Main", 3 },
                new object[] { copy.ConnectionId, copy.ConnectionState, copy.ErrorMessage, copy.Description, copy.WillRemove, copy.Id, copy.ConnectorId, copy.Name, copy.MaxConnections });
            // A null source, or a target type that is not a connection, gives null instead of
            // throwing.
            Assert.Null(ConnectorConnection.Create(typeof(Connection), null));
            Assert.Null(ConnectorConnection.Create(typeof(string), source));

            copy.WillRemove = null;
            // A null WillRemove is filled in as false.
            ConnectorConnectionDefaults.SetMissingValuesToDefaults(copy);
            Assert.False(copy.WillRemove);
        }

        [Fact]
        public void ConnectionValidatorReportsMissingIdStatusAndDescription()
        {
            Assert.True(new ConnectorConnectionValidator(Valid()).IsValid);

            // Each case leaves out exactly one of the id, the description or the status; a missing
            // status reports the key VALIDATION_REQUIRED_VALUE rather than a sentence.
            var cases = new[]
            {
                (Connection: new Connection { Status = true, Description = "Archive" }, Message: "Connector connection id is empty"),
                (Connection: new Connection { Status = true, ConnectionId = Guid.NewGuid() }, Message: "Property description handle is null"),
                (Connection: new Connection { ConnectionId = Guid.NewGuid(), Description = "Archive" }, Message: "VALIDATION_REQUIRED_VALUE")
            };
            foreach (var c in cases)
            {
                var validator = new ConnectorConnectionValidator(c.Connection);
                Assert.False(validator.Validate());
                Assert.Equal(c.Message, validator.ValidationErrors.Errors.First().ErrorMessage);
            }

            // A null connection yields exactly one error.
            Assert.Equal("Connector connection is null", Assert.Single(ErrorsOf(new ConnectorConnectionValidator(null))));
        }

        [Fact]
        public void ConnectionsValidatorChecksEveryConnectionNotBeingRemoved()
        {
            // No ConnectionId, so this entry fails validation.
            var bad = new Connection { Status = true, Description = "Broken" };
            var connections = new ConnectionList { Valid(), bad };
            var validator = new ConnectorConnectionsValidator(connections, "Connections");

            Assert.False(validator.Validate());
            Assert.Contains("Connector connection id is empty", validator.GetValidationError());

            // An entry marked WillRemove is skipped, and running the same validator again then
            // passes.
            bad.WillRemove = true;
            Assert.True(validator.Validate());
            // An empty list is valid.
            Assert.True(new ConnectorConnectionsValidator(new ConnectionList()).IsValid);
            Assert.Equal("Connector connections is null", Assert.Single(ErrorsOf(new ConnectorConnectionsValidator(null))));
        }

        [Fact]
        public void DescriptionValidatorNeedsTheDefinitionId()
        {
            Assert.True(new PropertyDescriptionValidator(new PropertyDescription { DefinitionId = Guid.NewGuid() }).IsValid);
            Assert.Equal("Property description definition id is empty",
                Assert.Single(ErrorsOf(new PropertyDescriptionValidator(new PropertyDescription()))));
        }

        /// <summary>
        /// Returns an empty array when valid, otherwise the messages in the order they were
        /// recorded.
        /// </summary>
        private static string[] ErrorsOf(Qualeto.CSCommon.Types.ValidatorBase validator) =>
            validator.IsValid ? new string[0] : validator.ValidationErrors.Errors.Select(e => e.ErrorMessage).ToArray();
    }
}
