/*
 * Validates one connector connection. It must be non-null, have a non-empty ConnectionId, pass the
 * status check and have a Description before the base Assert runs.
 */
using Qualeto.Settings.Interfaces;
using Qualeto.CSCommon.Types;
using static Qualeto.Settings.Properties.Resources;

namespace Qualeto.Settings.Validation
{
    public class ConnectorConnectionValidator : StatusValidatorBase
    {
        private readonly IConnectorConnection _connection;

        public ConnectorConnectionValidator(IConnectorConnection connection, string owner = null) : base(connection,
            owner)
        {
            _connection = connection;
        }

        protected override bool GetIsValid()
        {
            return this.SafeValidate(() =>
            {
                var result = false;

                if (this.Assert(_connection, ConnectorConnectionIsNullValidationErrorMessage))
                {
                    if (_connection.ConnectionId != System.Guid.Empty)
                    {
                        // The && chain stops at the first failure, so Description is checked only
                        // when CheckStatus succeeds and Assert() only when both earlier checks
                        // pass.
                        result = CheckStatus() && this.Assert(_connection.Description, PropertyDescriptionHandleIsNullValidationErrorMessage) && Assert();
                    }
                    else
                    {
                        // An empty ConnectionId records a global error and leaves result false
                        // without running the other checks.
                        GlobalValidationError(ConnectorConnectionIdIsEmptyValidationErrorMessage, false);
                    }
                }

                return result;
            });
        }
    }
}
