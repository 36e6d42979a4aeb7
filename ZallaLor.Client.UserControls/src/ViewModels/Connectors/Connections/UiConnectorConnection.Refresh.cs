using Qualeto.Settings.Interfaces;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
    public partial class UiConnectorConnection
    {
        /// <summary>
        /// Shows the connection's values (its status as IsActive, name, description, most connections).
        /// </summary>
        private static void Refresh(UiConnectorConnection item)
        {
            IConnectorConnection connection = item.Connection;
            item.IsActive = connection.Status ?? false;
            item.Name = connection.Name;
            item.Description = connection.Description;
            item.MaxConnections = connection.MaxConnections;
        }

        /// <summary>
        /// Switches the connection on or off (its status) and shows the new state.
        /// </summary>
        public void SetEnabledState(bool enabled)
        {
            Connection.Status = enabled;
            IsActive = enabled;
        }
    }
}
