/*
 * Applies default values to a connectors collection and, through ConnectorDefaults, to each
 * connector in it. SetDefaults assigns the defaults directly, while SetMissingValuesToDefaults
 * hands the assignment to SetProperty.
 */
using Qualeto.Connectors;
using Qualeto.CSCommon;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class ConnectorsDefaults : DefaultsBase
    {
        public static bool StoreMetadataDefault => true;
        public static void SetDefaults(IConnectors connectors)
        {
            // store metadata on default
            if (connectors == null)
            {
                return;
            }

            // Set before the Connectors null check, so a collection with no connector list still
            // gets the default.
            connectors.StoreMetadata = StoreMetadataDefault;

            if (connectors.Connectors == null)
            {
                return;
            }

            foreach (var connector in connectors.Connectors)
            {
                ConnectorDefaults.SetDefaults(connector);
            }
        }

        public static void SetMissingValuesToDefaults(IConnectors connectors)
        {
            if (connectors == null)
            {
                return;
            }

            // The current value and the assignment are passed to SetProperty from DefaultsBase
            // rather than assigned here.
            SetProperty(connectors.StoreMetadata, () => connectors.StoreMetadata = StoreMetadataDefault);

            if (connectors.Connectors == null)
            {
                return;
            }

            foreach (var connector in connectors.Connectors)
            {
                ConnectorDefaults.SetMissingValuesToDefaults(connector);
            }
        }

    }
}
