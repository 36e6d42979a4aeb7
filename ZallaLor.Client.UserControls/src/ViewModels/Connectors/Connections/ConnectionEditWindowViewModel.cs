/*
 * Backs a window that edits one connector connection and its typed properties. The constructor
 * copies the connection's status, name, description and maximum connections into bindable
 * properties, then builds one ConnectionPropertyViewModel per property definition, filled from the
 * stored value or the definition's default. Save turns each of those view models into a typed SQL
 * connection property and passes it to SqlConnectorConnections. It then stops if any validation
 * errors were collected; otherwise it writes the edited fields back onto the connection and saves
 * the collection. A search string drives a delayed, case-insensitive Contains filter on a grid
 * column, and captions come from Translate.
 */
using ZallaLor.Client.Ui.Common.ViewModels;
using Qualeto.Settings.Interfaces;
using Qualeto.Settings.Sql;
using Qualeto.Types;
using Qualeto.Types.Connections;
using NLog;
using ZallaLor.Client.Common;
using ZallaLor.Client.UserControls.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
  /// <summary>
  /// Implements IValidationErrors itself and passes itself to each property view model, so errors
  /// collected in its own list are the ones Save checks.
  /// </summary>
  public class ConnectionEditWindowViewModel : ViewModelBase, IValidationErrors
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    private readonly IConnectorConnection _connectorConnection;
    private readonly IConnectorConnections _connections;
    private readonly List<IValidationError> _validationErrors = new List<IValidationError>();
    /// <summary>
    /// The single pending search delay timer; it is replaced on every keystroke.
    /// </summary>
    private DispatcherTimer _textChangedTimer;

    private string _searchString;
    private bool _isActive;
    private string _name;
    private string _description;
    private int _maxConnections;

    /// <summary>
    /// Leaves the owner null and every connection field unset; Initialize is not run, so no
    /// properties are loaded.
    /// </summary>
    public ConnectionEditWindowViewModel()
      : base(null) { }

    public ConnectionEditWindowViewModel(Window owner, IConnectorConnections connections, IConnectorConnection connectorConnection, bool isNew)
      : base(owner)
    {
      _connections = connections;
      _connectorConnection = connectorConnection;
      // A null status counts as inactive.
      _isActive = connectorConnection.Status ?? false;
      _name = connectorConnection.Name;
      _description = connectorConnection.Description;
      _maxConnections = connectorConnection.MaxConnections;
      // Errors wraps the live list rather than a copy, so it reflects every later Clear and Add
      // without being rebuilt.
      Errors = new ReadOnlyCollection<IValidationError>(_validationErrors);
      Initialize();
    }

    private void Initialize()
    {
      // Any failure while loading is logged and shown instead of thrown, so the window still
      // opens; properties not reached by then are missing from the list.
      try
      {
        LoadProperties();
        SetInformation();
      }
      catch (Exception exc)
      {
        Logger.Error(exc.GetFullExceptionDetails());
        Logger2.LogError(Owner, exc.GetFullExceptionDetails(), null, null);
      }
    }

    /// <summary>
    /// Shows the connection's own values (its status as IsActive, name, description, most connections) for
    /// editing; Save writes them back.
    /// </summary>
    private void SetInformation()
    {
      IsActive = _connectorConnection.Status ?? false;
      Name = _connectorConnection.Name;
      Description = _connectorConnection.Description;
      MaxConnections = _connectorConnection.MaxConnections;
    }

    /// <summary>
    /// The sign-in window of an OAuth2 property has closed with a token: the edit window comes back to the front.
    /// </summary>
    public void EndTrimWindow()
    {
      // With no owner window this does nothing.
      Owner?.Activate();
    }

    private void LoadProperties()
    {
      // Cleared first so that loading again does not duplicate rows; with null or empty
      // definitions the list stays empty.
      ConnectionProperties.Clear();
      var propertyDefinitions = _connections.GetConnectionPropertyDefinitions(_connectorConnection);
      if ((propertyDefinitions == null) ||!propertyDefinitions.Any()) return;
      foreach (var propertyDefinition in propertyDefinitions)
      {
        var item = new ConnectionPropertyViewModel(Owner, this, propertyDefinition, _connectorConnection);
        // Each value falls back in order: stored value, then the definition's default, then an
        // empty instance. A definition whose type matches no case is still added, with no value
        // set.
        switch (PropertyHelper.GetPropertyType(propertyDefinition))
        {
          case PropertyType.String:
            // For example, no stored string and a null default give an empty string, never null.
            item.StringValue = _connections.GetConnectionPropertyValue<string>(_connectorConnection, propertyDefinition) ?? ((IPropertyDefinition<string>)propertyDefinition).DefaultValue ?? string.Empty;
            break;
          case PropertyType.ConnectionString:
            item.ConnectionStringValue = _connections.GetConnectionPropertyValue<ConnectionString>(_connectorConnection, propertyDefinition) ?? ((IPropertyDefinition<ConnectionString>)propertyDefinition).DefaultValue ?? new ConnectionString("", false);
            break;
          case PropertyType.Boolean:
            var valueBool = _connections.GetConnectionPropertyValue<bool?>(_connectorConnection, propertyDefinition);
            // If both the stored value and the default are null, the cast to bool throws
            // InvalidOperationException, which Initialize catches, so later properties are not
            // loaded.
            item.BoolValue = (bool)(valueBool ?? ((IPropertyDefinition<bool?>)propertyDefinition).DefaultValue);
            break;
          case PropertyType.Integer:
            int? valueInt = _connections.GetConnectionPropertyValue<int?>(_connectorConnection, propertyDefinition);
            // Same as the Boolean case: a null value with a null default throws on the cast to
            // int.
            item.IntValue = (int)(valueInt ?? ((IPropertyDefinition<int?>)propertyDefinition).DefaultValue);
            break;
          case PropertyType.Credential:
            item.NetworkCredential = _connections.GetConnectionPropertyValue<NetworkCredential>(_connectorConnection, propertyDefinition) ?? ((IPropertyDefinition<NetworkCredential>)propertyDefinition).DefaultValue ?? new NetworkCredential();
            break;
          case PropertyType.OAuth2:
            item.OAuth2Parameters = _connections.GetConnectionPropertyValue<OAuth2Parameters>(_connectorConnection, propertyDefinition) ?? ((IPropertyDefinition<OAuth2Parameters>)propertyDefinition).DefaultValue ?? new OAuth2Parameters();
            break;
        }
        ConnectionProperties.Add(item);
      }
    }

    public bool Save()
    {
      try
      {
        // Properties are handed to SqlConnectorConnections before the error check below, so a
        // later false return does not undo those calls.
        GetConnectionProperties();

        if (_validationErrors.Any())
        {
          return false;
        }
        // The connection's own fields are changed only after the property values produce no
        // errors.
        _connectorConnection.Status = IsActive;
        _connectorConnection.Name = Name;
        _connectorConnection.Description = Description;
        _connectorConnection.MaxConnections = MaxConnections;

        // Returns the collection's own Save result, so a refused save leaves the window open with
        // the edited values kept.
        if (!_connections.Save(false))
        {
          return false;
        }
        return true;
      }
      catch (Qualeto.Settings.Sql.Exceptions.SqlConnectionsValidationFailedException ex)
      {
        // Only the first validation message is shown to the user.
        MessageBox.Show(ex.ValidationErrors.Errors.Select(x => x.ErrorMessage).First());
        return false;
      }
      catch (Exception exc)
      {
        // Other failures are logged and reported through the owner window, and the save counts as
        // failed.
        Logger.Error(exc.GetFullExceptionDetails());
        Logger2.LogError(Owner, exc.GetFullExceptionDetails(), null, null);
        return false;
      }
    }

    private void GetConnectionProperties()
    {
      // Errors are cleared before any property is written, so a failed earlier Save leaves no
      // stale entries; whatever the ConnectionPropertyViewModel.Save calls report via Add is what the check
      // after this call sees.
      Clear();
      foreach (var vmProperty in ConnectionProperties)
      {
        IConnectionProperty property = null;
        switch (PropertyHelper.GetPropertyType(vmProperty.PropertyDefintion))
        {
          case PropertyType.String:
            property = GetStringProperty(vmProperty);
            break;
          case PropertyType.ConnectionString:
            property = GetConnectionStringProperty(vmProperty);
            break;
          case PropertyType.Boolean:
            property = GetBoolProperty(vmProperty);
            break;
          case PropertyType.Integer:
            property = GetIntegerStringProperty(vmProperty);
            break;
          case PropertyType.Credential:
            property = GetCredentialStringProperty(vmProperty);
            break;
          case PropertyType.OAuth2:
            property = GetOAuth2Property(vmProperty);
            break;
        }
        // A null property means the definition did not match the expected generic type, so nothing
        // is written for that row.
        if (property != null)
        {
          SqlConnectorConnections.SetConnectionProperty(property);
        }
      }
    }

    private IConnectionProperty GetOAuth2Property(ConnectionPropertyViewModel vmProperty)
    {
      // The factory reads the view model when it runs, so the current OAuth2 parameters, including
      // a token just received, are stored.
      return GetConnectionProperty(vmProperty.PropertyDefintion as IPropertyDefinition<OAuth2Parameters>, vmProperty.OAuth2Parameters, () => new SqlOAuth2ConnectionProperty(_connectorConnection, vmProperty.PropertyDefintion.Id, vmProperty.OAuth2Parameters));
    }

    /// <summary>
    /// The `as` casts in the callers give null when the definition is not the expected
    /// IPropertyDefinition&lt;T&gt;; in that case the factory is never invoked.
    /// </summary>
    private IConnectionProperty GetConnectionProperty<T>(IPropertyDefinition<T> property, T value, Func<IConnectionProperty> getProperty)
    {
      if (property == null) return null;
      return getProperty();
    }

    private IConnectionProperty GetStringProperty(ConnectionPropertyViewModel vmProperty)
    {
      return GetConnectionProperty(vmProperty.PropertyDefintion as IPropertyDefinition<string>, vmProperty.StringValue, () => new SqlStringConnectionProperty(_connectorConnection, vmProperty.PropertyDefintion.Id, vmProperty.StringValue));
    }

    private IConnectionProperty GetBoolProperty(ConnectionPropertyViewModel vmProperty)
    {
      // Matches only definitions typed as bool?, the same type LoadProperties reads the default
      // from.
      return GetConnectionProperty(vmProperty.PropertyDefintion as IPropertyDefinition<bool?>, vmProperty.BoolValue, () => new SqlBooleanConnectionProperty(_connectorConnection, vmProperty.PropertyDefintion.Id, vmProperty.BoolValue));
    }

    private IConnectionProperty GetConnectionStringProperty(ConnectionPropertyViewModel vmProperty)
    {
      return GetConnectionProperty(vmProperty.PropertyDefintion as IPropertyDefinition<ConnectionString>, vmProperty.ConnectionStringValue, () => new SqlConnectionStringConnectionProperty(_connectorConnection, vmProperty.PropertyDefintion.Id, vmProperty.ConnectionStringValue));
    }

    private IConnectionProperty GetIntegerStringProperty(ConnectionPropertyViewModel vmProperty)
    {
      return GetConnectionProperty(vmProperty.PropertyDefintion as IPropertyDefinition<int?>, vmProperty.IntValue, () => new SqlIntegerConnectionProperty(_connectorConnection, vmProperty.PropertyDefintion.Id, vmProperty.IntValue));
    }

    private IConnectionProperty GetCredentialStringProperty(ConnectionPropertyViewModel vmProperty)
    {
      return GetConnectionProperty(vmProperty.PropertyDefintion as IPropertyDefinition<NetworkCredential>, vmProperty.NetworkCredential, () => new SqlCredentialConnectionProperty(_connectorConnection, vmProperty.PropertyDefintion.Id, vmProperty.NetworkCredential));
    }

    private void SearchTextChanged()
    {
      // Restarting the delay on each change means the filter runs once, 1000 ms after the last
      // keystroke; typing "abc" quickly applies one filter for "abc".
      StopTextChangedTimer(_textChangedTimer);
      // Bound to the current dispatcher, so the tick runs on the UI thread that may touch the grid
      // column.
      _textChangedTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(1000), DispatcherPriority.Normal, OnTextChangedElapsed, Dispatcher.CurrentDispatcher);
      _textChangedTimer.Start();
    }

    private static void StopTextChangedTimer(DispatcherTimer timer)
    {
      timer?.Stop();
    }

    private void OnTextChangedElapsed(object sender, EventArgs e)
    {
      // Stopped at once so the timer fires only a single time per burst of typing.
      StopTextChangedTimer(_textChangedTimer);
      // SearchColumn is set from outside; until then no filter is applied.
      if (SearchColumn == null) return;
      var filter = SearchColumn.ColumnFilterDescriptor;
      // Notifications are suspended so the grid refilters once after all three filter fields
      // change, not once per field.
      filter.SuspendNotifications();
      if (string.IsNullOrEmpty(SearchString))
      {
        // An empty or null search removes the filter and shows every row.
        filter.Clear();
      }
      else
      {
        filter.FieldFilter.Filter1.Operator = FilterOperator.Contains;
        filter.FieldFilter.Filter1.Value = SearchString;
        filter.FieldFilter.Filter1.IsCaseSensitive = false;
      }
      filter.ResumeNotifications();
    }

    public string Translate(string key)
    {
      // Returns the key unchanged.
      return key;
    }
    protected static string Translate(string key, string defaultValue)
    {
      // Returns the key whenever it is non-empty; the default is used only for a null or empty
      // key.
      var result = key;
      return string.IsNullOrEmpty(result) ? defaultValue : result;
    }

    #region Properties

    public string SearchString
    {
      get { return _searchString; }
      // Every assignment restarts the search delay, including setting the same value again.
      set { SetNotifyingProperty<string>(() => SearchString, ref _searchString, value); SearchTextChanged(); }
    }

    public bool IsActive
    {
      get { return _isActive; }
      set { SetNotifyingProperty<bool>(() => IsActive, ref _isActive, value); }
    }

    public string Name
    {
      get { return _name; }
      // NameWarningVisible depends on Name, so its change is raised here as well.
      set { SetNotifyingProperty<string>(() => Name, ref _name, value); OnPropertyChanged(() => NameWarningVisible); }
    }

    public bool NameWarningVisible
    {
      // True for a null or empty name; whitespace alone does not show the warning.
      get { return string.IsNullOrEmpty(Name); }
    }

    public string Description
    {
      get { return _description; }
      set { SetNotifyingProperty<string>(() => Description, ref _description, value); }
    }

    public int MaxConnections
    {
      get { return _maxConnections; }
      set { SetNotifyingProperty<int>(() => MaxConnections, ref _maxConnections, value); }
    }

    #region Implements IValidationErrors Interface

    public ReadOnlyCollection<IValidationError> Errors { get; }

    public void Clear()
    {
      _validationErrors.Clear();
    }

    public void Add(IValidationError error)
    {
      _validationErrors.Add(error);
    }

    public IValidationError Add(string owner, string property, string errorMessage)
    {
      // Only Add(IValidationError) is supported; both string overloads throw
      // NotSupportedException.
      throw new NotSupportedException();
    }

    public IValidationError Add(string property, string errorMessage)
    {
      throw new NotSupportedException();
    }
    #endregion

    /// <summary>
    /// Assigned from outside, usually from the view; while it is null, search changes have no
    /// effect.
    /// </summary>
    public Telerik.Windows.Controls.GridViewColumn SearchColumn { get; set; }
    public ObservableCollection<ConnectionPropertyViewModel> ConnectionProperties { get; } = new ObservableCollection<ConnectionPropertyViewModel>();

    public string DefinitionsCaption => Translate("ConnectionEditWindowControl_DefinitionsHeaderTextBlock.Text", "Definitions");
    public string ConnectionEditWindowTitle => Translate("ConnectionEditWindowControl_EditTextBlock.Text", "Edit");
    public string NameCaption => Translate("ConnectionEditWindowControl_NameTextBlock.Text", "Name");
    public string SaveButtonCaption => Translate("ConnectionEditWindowControl_SaveButton.Content", "Save");
    public string CancelButtonCaption => Translate("ConnectionEditWindowControl_CancelButton.Content", "Cancel");
    public string ActiveCaption => Translate("ConnectionEditWindowControl_ActiveCheckBox.Content", "Is active");
    public string DescriptionCaption => Translate("ConnectionEditWindowControl_DescriptionHeaderTextBlock.Text", "Description");

    #endregion
  }
}
