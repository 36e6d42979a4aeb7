/*
 * Supplies the default for a connection's WillRemove flag, either by forcing it or through the
 * inherited SetProperty helper; both methods ignore a null connection.
 */
using Qualeto.CSCommon;
using Qualeto.Settings.Interfaces;

namespace Qualeto.Settings.Defaults
{
    public class ConnectorConnectionDefaults : DefaultsBase
    {
        public static bool StatusDefault => false;

        public static void SetDefaults(IConnectorConnection connection)
        {
            if (connection == null)
            {
                return;
            }

            connection.WillRemove = StatusDefault;
        }

        public static void SetMissingValuesToDefaults(IConnectorConnection connection)
        {
            if (connection == null)
            {
                return;
            }

            // Passes the current flag value together with a setter that writes StatusDefault
            // (false).
            SetProperty(connection?.WillRemove, () => connection.WillRemove = StatusDefault);
        }
    }
}
