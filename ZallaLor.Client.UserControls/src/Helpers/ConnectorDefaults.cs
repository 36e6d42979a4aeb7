/*
 * Supplies fixed defaults for three connector flags: SetDefaults overwrites Status,
 * IsExceptionHandler and ContinueOnError unconditionally, while SetMissingValuesToDefaults passes
 * each current value and a setter to the inherited SetProperty, which decides whether the default
 * is applied. A null connector makes either method return without doing anything.
 */
using Qualeto.Connector;
using Qualeto.Connector.RenmeNex;
using Qualeto.CSCommon;

namespace ZallaLor.Client.UserControls.Helpers
{
    public class ConnectorDefaults : DefaultsBase
    {
        /// <summary>
        /// Status defaults to false; exception handling and continuing on error default to true.
        /// </summary>
        public static bool StatusDefault => false;
        public static bool IsExceptionHandlerDefault => true;
        public static bool ContinueOnErrorDefault => true;

        public static void SetDefaults(global::Qualeto.Connectors.IConnector connector)
        {
            if (connector == null)
                return;

            connector.Status = StatusDefault;
            connector.IsExceptionHandler = IsExceptionHandlerDefault;
            connector.ContinueOnError = ContinueOnErrorDefault;
        }

        public static void SetMissingValuesToDefaults(global::Qualeto.Connectors.IConnector connector)
        {
            if (connector == null)
                return;

            SetProperty(connector.Status, () => connector.Status = StatusDefault);
            SetProperty(connector.IsExceptionHandler, () => connector.IsExceptionHandler = IsExceptionHandlerDefault);
            SetProperty(connector.ContinueOnError, () => connector.ContinueOnError = ContinueOnErrorDefault);
        }
    }
}
