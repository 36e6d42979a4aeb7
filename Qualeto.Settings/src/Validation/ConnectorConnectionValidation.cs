using System.Collections.Generic;
using Qualeto.CSCommon.Types;
using Qualeto.Settings.Interfaces;

namespace Qualeto.Settings.Validation
{
    public static class ConnectorConnectionValidation
    {
        /// <summary>
        /// Validates each connection; the errors of the invalid ones are copied to the given validator.
        /// </summary>
        public static bool IsValid(this IEnumerable<IConnectorConnection> connections, ValidatorBase validator)
        {
            var result = true;

            foreach (var connection in connections)
            {
                var connectionValidator = new ConnectorConnectionValidator(connection);
                if (!connectionValidator.IsValid)
                {
                    validator.CopyValidationErrors(connectionValidator.ValidationErrors);
                    result = false;
                }
            }

            return result;
        }
    }
}
