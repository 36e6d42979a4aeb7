/*
 * Validates a collection of connections, skipping entries whose WillRemove is true and checking
 * the rest through the IsValid extension with this validator.
 */
using System.Linq;
using Qualeto.CSCommon.Types;
using Qualeto.Settings.Interfaces;
using static Qualeto.Settings.Properties.Resources;

namespace Qualeto.Settings.Validation
{
    public class ConnectorConnectionsValidator : ValidatorBase
    {
        private readonly IConnectorConnections _connections;

        public ConnectorConnectionsValidator(IConnectorConnections connections, string owner = null) : base(owner)
        {
            _connections = connections;
        }

        private bool ConnectionsAreValid
        {
            get
            {
                // When no entry is kept, the first operand is true and no element is validated.
                // For example, an empty list or two entries both marked for removal give true.
                return !_connections.Any(connection => connection.WillRemove != true)
                       || _connections.Where(connection => connection.WillRemove != true)
                           .Select(element => element as IConnectorConnection).IsValid(this);
            }
        }

        protected override bool GetIsValid()
        {
            // A single & makes both Assert() and ConnectionsAreValid run even when the first is
            // false.
            return this.SafeValidate(() =>
                this.Assert(_connections, ConnectorConnectionsIsNullValidationErrorMessage) &&
                (Assert() & ConnectionsAreValid));
        }
    }
}
