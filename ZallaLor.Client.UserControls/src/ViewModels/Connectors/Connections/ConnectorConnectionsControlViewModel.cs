using ZallaLor.Client.Ui.Common.ViewModels;
using Qualeto.Connectors;
using Qualeto.Settings.Interfaces;
using Qualeto.Settings.Sql;
using Qualeto.Settings.Sql.Exceptions;
using Qualeto.Types;
using NLog;
using ZallaLor.Client.Ui.Common;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System;
using DelegateCommand = ZallaLor.Client.Ui.Common.DelegateCommand;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
  /// <summary>
  /// View model for the connections screen: a list of connector types on one side, and on the other
  /// the connections whose connector id starts with the selected connector's name.
  /// </summary>
  public class ConnectorConnectionsControlViewModel : ViewModelBase
  {
    #region Fields

    /// <summary>
    /// One logger per class; exceptions from add and edit are written here and also to the shared
    /// log service.
    /// </summary>
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

    private readonly Qualeto.Settings.Interfaces.IConnectorConnections _connectorConnections = null;

    private readonly Qualeto.Connectors.IConnectorsContainer _connectorsContainer = null;

    /// <summary>
    /// A private field used to delay the filtering while the search string is typed.
    /// </summary>
    private DispatcherTimer _textChangedTimer = null;

    private readonly ObservableCollection<UiConnector> _connectors = new ObservableCollection<UiConnector>();
    private readonly ObservableCollection<UiConnectorConnection> _connections = new ObservableCollection<UiConnectorConnection>();
    /// <summary>
    /// Holds plain objects because the grid hands back its selection untyped; every consumer
    /// filters with OfType&lt;UiConnectorConnection&gt;.
    /// </summary>
    private readonly ObservableCollection<object> _selectedConnections = new ObservableCollection<object>();

    /// <summary>
    /// A private readonly field used as the prefix for new Connections created by this UC.
    /// </summary>
    private readonly string _newConnectionPrefix;

    private object _selectedConnector;
    private string _searchString;

    private readonly ICommand _addConnectionCommand;
    private readonly ICommand _editConnectionCommand;
    private readonly ICommand _deleteConnectionCommand;
    private readonly ICommand _disableSelectedConnectionsCommand;
    private readonly ICommand _enableSelectedConnectionsCommand;
    private ICommand _clearSearchStringCommand;
    private readonly ICommand _reloadConnectionTypesCommand;
    private readonly ICommand _reloadConnectionsCommand;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Parameterless constructor leaves the services and commands null, so it only suits
    /// design-time use; the commands will not work.
    /// </summary>
    public ConnectorConnectionsControlViewModel() : base(null)
    {

    }

    public static SolidColorBrush ThemeColor
    {
      get
      {
        return WpfHelper.GetAccentColorBrush(ThemeHelper.DefaultTheme);
      }
    }

    /// <summary>
    /// Constructor with the Signature that will be consumed by the IoC.
    /// </summary>
    /// <param name="connectorsContainer"></param>
    /// <param name="connectorConnections"></param>
    public ConnectorConnectionsControlViewModel(Qualeto.Connectors.IConnectorsContainer connectorsContainer, Qualeto.Settings.Interfaces.IConnectorConnections connectorConnections)
      : base(null)
    {
      _connectorsContainer = connectorsContainer;

      _connectorConnections = connectorConnections;

      _newConnectionPrefix = Resources.RESOURCE_MANAGER.GetCsString("NEW_CONNECTION_PREFIX");

      // CanExecute is only re-queried when the command infrastructure asks, so buttons follow
      // SelectedConnector and SelectedConnections only after a requery.
      _addConnectionCommand =
        new DelegateCommand
        (AddConnection,
        (o) =>
        SelectedConnector != null);

      // Edit needs exactly one selected row; with two or more rows the command stays disabled.
      _editConnectionCommand =
        new DelegateCommand
          (EditConnection,
            (o) =>
            SelectedConnections.Count == 1);

      _deleteConnectionCommand =
        new DelegateCommand
          (DeleteConnections,
            (o) => SelectedConnections.Any());

      ClearSearchStringCommand =
        new DelegateCommand
        (ClearSearchString, (o) =>
          !string.IsNullOrEmpty(SearchString)
        );

      _disableSelectedConnectionsCommand =
        new DelegateCommand
        (DisableSelectedItems, (o) => CanDisableSelectedConnectionsExecute()
      );
      _enableSelectedConnectionsCommand =
        new DelegateCommand
        (EnableSelected, (o) => CanEnableSelectedConnectionsExecute()
      );

      // Reloading connector types goes through the async handler, unlike the other commands, and
      // has no CanExecute guard.
      _reloadConnectionTypesCommand =
        new DelegateCommand
          (ReloadConnectionTypes);

      _reloadConnectionsCommand =
        new DelegateCommand
          (ReloadConnections,
          (o) => SelectedConnector != null);

      // Connector types are loaded once at construction; later changes appear only through the
      // reload command.
      LoadConnectors(connectorsContainer);
    }

    #endregion

    #region Methods:Private

    /// <summary>
    /// True when at least one selected connection is disabled, so a mixed selection enables both
    /// Enable and Disable.
    /// </summary>
    private bool CanEnableSelectedConnectionsExecute()
    {
      if (SelectedConnections.Any())
      {
        return SelectedConnections.OfType<UiConnectorConnection>().Any(u => !u.IsActive);
      }
      return false;
    }

    private bool CanDisableSelectedConnectionsExecute()
    {
      if (SelectedConnections.Any())
      {
        return SelectedConnections.OfType<UiConnectorConnection>().Any(u => u.IsActive);
      }
      return false;
    }

    private void ReloadConnections(object obj)
    {
      LoadConnections();
    }

    private void ReloadConnectionTypes(object obj)
    {
      LoadConnectors(_connectorsContainer);
    }

    /// <summary>
    /// Only connectors whose wrapper implements IQualetoConnections are listed; all others are
    /// skipped, so an empty list means none support connections.
    /// </summary>
    private void LoadConnectors(IConnectorsContainer connectorsContainer)
    {
      _connectors.Clear();
      foreach (UiConnector connector in connectorsContainer.Connectors.Values
        .Where(connector => (connector.Connector as Qualeto.Types.IQualetoConnections) != null)
        .Select(connector => new UiConnector(connector, connector.Connector as Qualeto.Types.IQualetoConnections)))

        _connectors.Add(connector);
    }

    /// <summary>
    /// This method will clear the search string used to search connections.
    /// </summary>
    /// <param name="obj"></param>
    private void ClearSearchString(object obj)
    {
      SearchString = null;
    }

    /// <summary>
    /// Method would be called every time search criteria changes.
    /// </summary>
    private void SearchTextChanged()
    {
      // timer that will keep ticking when this method is called to restart timer every time the text changes
      StopTextChangedTimer(_textChangedTimer);

      // A new timer is created on each keystroke after the old one is stopped, so only the last
      // change within 10 ms applies the filter.
      _textChangedTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(10), System.Windows.Threading.DispatcherPriority.Input, OnTextChangedElapsed, System.Windows.Application.Current.Dispatcher);

      // Start the timer back up so that the next criteria change will reset it again
      _textChangedTimer.Start();

    }

    private static void StopTextChangedTimer(DispatcherTimer timer)
    {
      if (timer != null)
      {
        timer.Stop();
      }
    }

    /// <summary>
    /// Runs on the UI dispatcher; it stops the timer first so the filter is applied once per burst
    /// of typing.
    /// </summary>
    private void OnTextChangedElapsed(object sender, EventArgs e)
    {
      StopTextChangedTimer(_textChangedTimer);

      // if the search column is not set, simply return.
      if (SearchColumn == null)
        return;

      // get the filter descriptor for the search column
      IColumnFilterDescriptor f = SearchColumn.ColumnFilterDescriptor;

      // suspend notifications so that updates will not cause a lot of work
      f.SuspendNotifications();

      // if the filter string is empty, tell the filter to clear the
      // filter and turn off the filtering via the search filter function
      if (string.IsNullOrEmpty(SearchString))
      {
        // An empty or null search removes the column filter completely instead of filtering on an
        // empty string.
        f.Clear();
      }
      else
      {
        f.FieldFilter.Filter1.Operator = FilterOperator.Contains;
        f.FieldFilter.Filter1.Value = SearchString;
        f.FieldFilter.Filter1.IsCaseSensitive = false;
      }

      // resume notifications, which will apply the change
      // including what is in the FilterDescriptors.
      f.ResumeNotifications();
    }

    /// <summary>
    /// Notifying property for the search string.
    /// </summary>
    public string SearchString
    {
      get
      {
        return _searchString;
      }
      // Every assignment, including clearing to null, restarts the filter timer.
      set
      {
        SetNotifyingProperty(() => SearchString, ref _searchString, value);
        SearchTextChanged();
      }
    }

    /// <summary>
    /// Notifying property to capture the selected connector
    /// </summary>
    public object SelectedConnector
    {
      get
      {
        return _selectedConnector;
      }
      // Changing the selection reloads or clears the connection list straight away.
      set
      {
        SetNotifyingProperty(() => SelectedConnector, ref _selectedConnector, value);
        SelectedTreeViewItemChanged();
      }
    }

    private void AddConnection(object obj = null)
    {
      try
      {
        UiConnector connector = (SelectedConnector as UiConnector);

        if (connector == null)
        {
          return;
        }

        // The connector name must parse as a Guid, or the Guid constructor throws and the catch
        // below logs it; the new connection is added before the editor opens.
        var connection = _connectorConnections.AddConnection(new SqlConnectorConnection
        {
          ConnectorId = new Guid(connector.ConnectorWrapper.Guid),
          Name = GetUniqueConnectionName(_newConnectionPrefix)
        });

        System.Diagnostics.Debug.Assert(connection != null, "connection != null");

        bool? result = _connectorConnections.ShowConnectionEditor(connection, true);

        // A null or false dialog result counts as cancel, and the connection that was already
        // added is removed again.
        if (!result.GetValueOrDefault() || !result.Value)
        {
          _connectorConnections.RemoveConnection(connection);
          return;
        }

        // The list is reloaded only after a confirmed save, so a cancelled add leaves it
        // unchanged.
        LoadConnections();
      }
      catch (Exception exception)
      {
        Logger.Error(exception);
        Logger2.LogError(Resources.RESOURCE_MANAGER.GetCsString("CONNECTIONS"), exception.Message, null, exception);
      }
    }

    private void EditConnection(object obj)
    {
      try
      {
        // First() throws on an empty selection; the command's CanExecute guards against this and
        // the catch logs it.
        var connection = SelectedConnections.OfType<UiConnectorConnection>().First();

        // There is no option to edit a connector, thus this must be correct only when the selected node is a connector
        // /add connectors should be done at startup or support a redesign of the pipeline configuration
        if (SelectedConnector is UiConnector == false)
        {
          return;
        }

        bool? result = _connectorConnections.ShowConnectionEditor(connection.Connection, true);

        // A cancelled edit skips the reload.
        if (!result.GetValueOrDefault() || !result.Value)
        {
          return;
        }

        LoadConnections();
      }
      catch (Exception exception)
      {
        Logger.Error(exception);
        Logger2.LogError(Resources.RESOURCE_MANAGER.GetCsString("CONNECTIONS"), exception.Message, null, exception);
      }
    }

    /// <summary>
    /// Method will load all connections that belong to a particular connector.
    /// </summary>
    public void LoadConnections()
    {
      _connections.Clear();

      UiConnector uiConnector = SelectedConnector as UiConnector;

      if (uiConnector == null)
      {
        return;
      }

      // Match rule: the connector id as text must start with the connector name, compared
      // case-insensitively; a mere substring further in does not match.
      foreach (var c in _connectorConnections.Where(c => c.ConnectorId.ToString().IndexOf(uiConnector.ConnectorWrapper.Guid.Trim('{', '}'), StringComparison.InvariantCultureIgnoreCase) == 0))
      {
        _connections.Add(new UiConnectorConnection(uiConnector, c));
      }
    }

    /// <summary>
    /// Method will delete a connection from the database and reload the connections list
    /// </summary>
    /// <param name="obj"></param>
    public void DeleteConnections(object obj = null)
    {
      // The deletion is saved with Save(false), and a validation failure from that save is
      // ignored.
      DeleteSelectedConnections();
      SelectedConnections.Clear();

      // hack to make sure something is shown on the right hand side
      if (_connectors.Any())
      {
        // Choosing the first connector forces a reload of the right-hand list after the deletion.
        SelectedConnector = _connectors.FirstOrDefault();
      }

    }

    private void DeleteSelectedConnections()
    {
      // ToList copies the selection first, so removing connections does not change the sequence
      // being looped over.
      foreach (var selectedConnection in SelectedConnections.OfType<UiConnectorConnection>().ToList())
      {
        _connectorConnections.RemoveConnection(selectedConnection.Connection);
      }

      SaveConnections();
    }

    private void SaveConnections()
    {
      try
      {
        _connectorConnections.Save(false);
      }
      catch (SqlConnectionsValidationFailedException)
      {
      }
    }

    /// <summary>
    /// The enabled flag is saved with the connections, as a deletion is.
    /// </summary>
    private void DisableSelectedItems(object obj)
    {
      foreach (var selectedConnection in SelectedConnections.OfType<UiConnectorConnection>())
      {
        selectedConnection.SetEnabledState(false);
      }

      SaveConnections();
    }

    private void EnableSelected(object obj)
    {
      foreach (var selectedConnection in SelectedConnections.OfType<UiConnectorConnection>())
      {
        selectedConnection.SetEnabledState(true);
      }

      SaveConnections();
    }

    /// <summary>
    /// Builds a name not yet used as a prefix of any existing name. For example, with "New" and
    /// names "New1" and "New2", indices are tried until a formatted name starts no existing name.
    /// </summary>
    private string GetUniqueConnectionName(string prefix)
    {
      // With no existing name starting with the prefix, the name is the prefix plus the resource
      // "INDEX_1".
      if (_connectorConnections.All(g => !g.Name.StartsWith(prefix)))
      {
        return prefix + Resources.RESOURCE_MANAGER.GetCsString("INDEX_1");
      }

      int i = 1;
      string newName;
      do
        newName = string.Format(Resources.RESOURCE_MANAGER.GetCsString("NAME_INDEX"), prefix, i++);
      while (!_connectorConnections.All(g => g.Name.IndexOf(newName, StringComparison.InvariantCultureIgnoreCase) != 0));
      return newName;
    }

    private void SelectedTreeViewItemChanged()
    {
      if (SelectedConnector == null)
      {

        _connections.Clear();
        return;
      }

      LoadConnections();
    }

    #endregion Methods:Private

    #region Properties:Public


    /// <summary>
    /// A public property used to set the Grid column to filter as the search filter criteria.
    /// </summary>
    public GridViewColumn SearchColumn { get; set; }


    /// <summary>
    /// A public command property used to add a new Connection type.
    /// </summary>
    public ICommand AddConnectionCommand
    {
      get
      {
        return _addConnectionCommand;
      }
    }

    /// <summary>
    /// A public command property used to edit a connection.
    /// </summary>
    public ICommand EditConnectionCommand
    {
      get
      {
        return _editConnectionCommand;
      }
    }


    /// <summary>
    /// A public command property used to delete a Connection type.
    /// </summary>
    public ICommand DeleteConnectionCommand
    {
      get
      {
        return _deleteConnectionCommand;
      }
    }

    /// <summary>
    /// A public command property used to disable a connection.
    /// </summary>
    public ICommand DisableSelectedConnectionsCommand
    {
      get
      {
        return _disableSelectedConnectionsCommand;
      }
    }

    /// <summary>
    /// A public command property used to enable a connection.
    /// </summary>
    public ICommand EnableSelectedConnectionsCommand
    {
      get
      {
        return _enableSelectedConnectionsCommand;
      }
    }

    /// <summary>
    /// A public notifying property used by the UI to clear the search string. 
    /// </summary>
    public ICommand ClearSearchStringCommand
    {
      get
      {
        return _clearSearchStringCommand;
      }
      set
      {
        _clearSearchStringCommand = value;
      }
    }

    /// <summary>
    /// A public notifying property used by the UI to reload the connection types
    /// </summary>
    public ICommand ReloadConnectionTypesCommand
    {
      get
      {
        return _reloadConnectionTypesCommand;
      }
    }

    /// <summary>
    /// A public notifying property used by the UI to reload the connections
    /// </summary>
    public ICommand ReloadConnectionsCommand
    {
      get
      {
        return _reloadConnectionsCommand;
      }
    }

    /// <summary>
    /// A public readonly property used by the UI to display all available connectors.
    /// </summary>
    public ObservableCollection<UiConnector> Connectors
    {
      get
      {
        return _connectors;
      }
    }

    /// <summary>
    /// A readonly property to bind the connections to
    /// </summary>
    public ObservableCollection<UiConnectorConnection> Connections
    {
      get
      {
        return _connections;
      }
    }

    /// <summary>
    /// A readonly property used as the source for selected connections
    /// </summary>
    public ObservableCollection<object> SelectedConnections
    {
      get
      {
        return _selectedConnections;
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string ConnectionsCaption
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("CONNECTIONS");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string AddConnectionCaption
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("ADD_CONNECTION_CAPTION");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string AddConnectionTooltip
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("ADD_CONNECTION_TOOLTIP");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string EditConnectionCaption
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("EDIT_CONNECTION_CAPTION");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string EditConnectionTooltip
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("EDIT_CONNECTION_TOOLTIP");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string DeleteCaption
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("DELETE");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string DeleteConnectionsTooltip
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("DELETE_CONNECTION_TOOLTIP");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string ConnectionTypesCaption
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("CONNECTIONS_TYPES_CAPTION");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string SearchWaterMark
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("SEARCH_WATERMARK");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string ClearSearchCaption
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("CLEAR_SEARCH_CAPTION");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string ClearSearchTooltip
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("CLEAR_SEARCH_TOOLTIP");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string ActiveHeader
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("ACTIVE");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string NameHeader
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("NAME");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string ConnectionTypeHeader
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("CONNECTION_TYPE");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string MaxConnectionsHeader
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("MAX_CONNECTIONS");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string ReloadCaption
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("RELOAD");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string ReloadConnectionTypesTooltip
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("RELOAD_CONNECTION_TYPES_TOOLTIP");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string ReloadConnectionsTooltip
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("RELOAD_CONNECTIONS_TOOLTIP");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string EnableCaption
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("ENABLE");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string DisableCaption
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("DISABLE");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string EnableSelectedConnectionsTooltip
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("ENABLE_SELECTED_CONNECTIONS_TOOLTIP");
      }
    }

    /// <summary>
    /// Localized string used by this User Control
    /// </summary>
    public string DisableSelectedConnectionsTooltip
    {
      get
      {
        return Resources.RESOURCE_MANAGER.GetCsString("DISABLE_SELECTED_CONNECTIONS_TOOLTIP");
      }
    }
    #endregion Properties:Public
  }
}
