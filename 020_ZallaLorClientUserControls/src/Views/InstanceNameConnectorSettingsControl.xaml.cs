using System.Windows.Controls;
using Qualeto.Settings.Interfaces;
using ZallaLor.Client.UserControls.ViewModels.Connectors.Connections;

namespace ZallaLor.Client.UserControls.Views
{
    /// <summary>
    /// The Output page's connections tab: the connector connections (the named instances of the connectors) with
    /// their state, name, description and most connections.
    /// </summary>
    public partial class InstanceNameConnectorSettingsControl : UserControl
    {
        public InstanceNameConnectorSettingsControl()
        {
            InitializeComponent();
        }

        public InstanceNameConnectorSettingsControl(IConnectorConnections connections) : this()
        {
            ColumnActive.Header = ViewModels.Connectors.Connections.Resources.RESOURCE_MANAGER.GetCsString("ACTIVE");
            ColumnName.Header = ViewModels.Connectors.Connections.Resources.RESOURCE_MANAGER.GetCsString("NAME");
            ColumnDescription.Header = ViewModels.Connectors.Connections.Resources.RESOURCE_MANAGER.GetCsString("DESCRIPTION");
            ColumnMaxConnections.Header = ViewModels.Connectors.Connections.Resources.RESOURCE_MANAGER.GetCsString("MAX_CONNECTIONS");
            DataContext = connections;
        }
    }
}
