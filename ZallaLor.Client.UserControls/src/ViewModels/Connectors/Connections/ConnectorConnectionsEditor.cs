using Qualeto.Settings.Interfaces;
using ZallaLor.Client.UserControls.Views;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
    /// <summary>
    /// Opens the connection editor (ConnectionEditWindowView with its ConnectionEditWindowViewModel) on a
    /// connection of the collection.
    /// </summary>
    public static class ConnectorConnectionsEditor
    {
        /// <summary>
        /// True once the edit is saved; false or null when it is cancelled.
        /// </summary>
        public static bool? ShowConnectionEditor(this IConnectorConnections connections, IConnectorConnection connection, bool isNew)
        {
            var window = new ConnectionEditWindowView();
            window.DataContext = new ConnectionEditWindowViewModel(window, connections, connection, isNew);
            return window.ShowDialog();
        }
    }
}
