using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Qualeto.Connectors;
using Qualeto.Settings.Interfaces;
using ZallaLor.Client.UserControls.ViewModels.Connectors.Connections;

namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// The Output page's connections tab, the view of ConnectorConnectionsControlViewModel: the connectors that
    /// take connections, and the selected connector's connections (the named instances) with their state, name,
    /// description and most connections, to add, edit, delete, enable or disable.
    /// </summary>
    public partial class InstanceNameConnectorSettingsControl : UserControl
    {
        private readonly DataGridColumn ColumnActive = new DataGridCheckBoxColumn { Binding = new Binding(nameof(UiConnectorConnection.IsActive)) };
        private readonly Telerik.Windows.Controls.GridViewColumn ColumnName = new Telerik.Windows.Controls.GridViewColumn { SortMemberPath = nameof(UiConnectorConnection.Name) };
        private readonly DataGridColumn ColumnDescription = new DataGridTextColumn { Binding = new Binding(nameof(UiConnectorConnection.Description)) };
        private readonly DataGridColumn ColumnMaxConnections = new DataGridTextColumn { Binding = new Binding(nameof(UiConnectorConnection.MaxConnections)) };

        public InstanceNameConnectorSettingsControl()
        {
            InitializeComponent();
            // The columns are added here: the grid's columns collection is not set from XAML.
            foreach (var column in new[] { ColumnActive, ColumnName, ColumnDescription, ColumnMaxConnections })
            {
                GridConnections.Columns.Add(column);
            }
        }

        public InstanceNameConnectorSettingsControl(IConnectorsContainer connectorsContainer, IConnectorConnections connections) : this()
        {
            ColumnActive.Header = ViewModels.Connectors.Connections.Resources.RESOURCE_MANAGER.GetCsString("ACTIVE");
            ColumnName.Header = ViewModels.Connectors.Connections.Resources.RESOURCE_MANAGER.GetCsString("NAME");
            ColumnDescription.Header = ViewModels.Connectors.Connections.Resources.RESOURCE_MANAGER.GetCsString("DESCRIPTION");
            ColumnMaxConnections.Header = ViewModels.Connectors.Connections.Resources.RESOURCE_MANAGER.GetCsString("MAX_CONNECTIONS");
            DataContext = new ConnectorConnectionsControlViewModel(connectorsContainer, connections) { SearchColumn = ColumnName };
        }

        private ConnectorConnectionsControlViewModel ViewModel => DataContext as ConnectorConnectionsControlViewModel;

        /// <summary>
        /// The view model's commands act on the selected rows.
        /// </summary>
        private void GridConnections_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            ViewModel.SelectedConnections.Clear();
            foreach (var item in GridConnections.SelectedItems.Cast<object>().ToList())
            {
                ViewModel.SelectedConnections.Add(item);
            }
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
