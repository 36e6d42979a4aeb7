/*
 * Presents one connector in an execution list by pairing a stored IConnector record with an
 * IQualetoConnectorWrapper that can describe and set up that connector. Settings flow from the
 * record into the wrapper at construction. The setup command runs the wrapper's Setup and copies
 * the resulting settings back to the record and to the matching entry in the shared connector
 * list. Remove and move commands do not change the list. They raise Removed or Moved with this
 * view model and leave the reordering or removal to subscribers. Flags such as IsEnabled,
 * IsExceptionHandler and ContinueOnError read and write straight through to the record.
 */
using Qualeto.Connectors;
using NLog;
using Caliburn.Micro;
using ZallaLor.Client.UserControls.Events;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.Ui.Common.ViewModels;
using System;
using System.Linq;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors
{
	public class ConnectorToExecuteViewModel : ViewModelBase
	{
		/// <summary>
		/// Class-wide NLog logger, used in SetupConnector to record the message of any exception
		/// thrown during setup.
		/// </summary>
		private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

		private readonly IConnectors _connectors;
		private readonly IConnectorsContainer _connectorsContainer;
		private readonly IConnector _connector;
		/// <summary>
		/// Wrapper whose Connector receives Settings and runs Setup, and whose Resource supplies
		/// the icon; settings are copied between it and _connector in both directions.
		/// </summary>
		private readonly IQualetoConnectorWrapper _connectorDll;

		private string _settingsDescription;
		private readonly ICommand _setupConnectorCommand;
		private readonly ICommand _connectorRemovedCommand;
		private readonly ICommand _connectorMovedUpCommand;
		private readonly ICommand _connectorMovedDownCommand;
		private bool _settingsExpanded;
		private bool _conditionsExpanded;
		private bool _continueEnabled;
		private bool _moveUpEnabled;
		private bool _moveDownEnabled;

		public IConnector Connector
		{
			get { return _connector; }
		}

		public IQualetoConnectorWrapper ConnectorDll
		{
			get { return _connectorDll; }
		}

		public event Action<ConnectorListBoxEventArgs> Removed;

		public event Action<ConnectorMoveListBoxItemEventArgs> Moved;

		public event Action<object, EventArgs> IsExceptionHandlerChanged;

		public event Action<object, ExpanderEventArgs> ExpanderActioned;

		protected virtual void OnExpanderActioned(object arg1, ExpanderEventArgs arg2)
		{
			Action<object, ExpanderEventArgs> action = ExpanderActioned;
			if (action == null)
			{
				return;
			}
			action(arg1, arg2);
		}

		/// <summary>
		/// Leaves every field null and creates no commands, so members that read Connector or
		/// ConnectorDll need the four-argument constructor.
		/// </summary>
		public ConnectorToExecuteViewModel()
			: base(null)
		{
		}

		public ConnectorToExecuteViewModel(IConnectors connectors, IConnector connector, IQualetoConnectorWrapper connectorDll, IConnectorsContainer connectorsContainer)
			: base(null)
		{
			_connectors = connectors;
			_connectorsContainer = connectorsContainer;
			_connector = connector;
			_connectorDll = connectorDll;
			// All four commands can always execute; each one forwards to a private handler that
			// ignores its argument.
			_setupConnectorCommand = new DelegateCommand(SetupConnector, (object o) => true);
			_connectorRemovedCommand = new DelegateCommand(ConnectorRemoved, (object o) => true);
			_connectorMovedUpCommand = new DelegateCommand(ConnectorMovedUp, (object o) => true);
			_connectorMovedDownCommand = new DelegateCommand(ConnectorMovedDown, (object o) => true);

			// Settings must reach the wrapper before the description is read, because
			// SettingsDescription comes from the wrapper's connector.
			ConnectorDll.Connector.Settings = Connector.Settings;
			SettingsDescription = ConnectorDll.Connector.SettingsDescription;
		}

		private void ConnectorMovedDown(object obj)
		{
			Move(MoveDirection.Down);
		}

		private void ConnectorMovedUp(object obj)
		{
			Move(MoveDirection.Up);
		}

		private void ConnectorRemoved(object obj)
		{
			Remove();
		}

		private bool IsInstanceNameUnique()
		{
			// Counts connectors with the same Name and InstanceName, this one included if it is in
			// the list, and compares that count to a value from EmbeddedData.
			return _connectors.Connectors.Where((IConnector c) => c.Name == Connector.Name)
				.Count((IConnector x) => x.InstanceName == Connector.InstanceName) == EmbeddedData.GetInt(4);
		}

		private void SetupConnector(object obj)
		{
			try
			{
				// When the check fails, a warning is shown and Setup is never run.
				if (!IsInstanceNameUnique())
				{
					Logger2.LogError(Resource.WarnMessageTitle, Resource.WarningConfigureSettings, null, null);
					return;
				}
				IoC.Get<IEventAggregator>().PublishOnCurrentThread(new UpdateManageSettingsDialogTitle(true));
				// Settings round-trip: push the record's settings, let Setup change them, then
				// pull them back. If Setup throws, the copy back is skipped and the record keeps
				// its old settings.
				ConnectorDll.Connector.Settings = Connector.Settings;
				ConnectorDll.Connector.Setup();
				Connector.Settings = ConnectorDll.Connector.Settings;
				SettingsDescription = ConnectorDll.Connector.SettingsDescription;
				// The list entry with the same InstanceGuid may be a separate object from
				// Connector, so it receives the new settings too; when no entry matches, this step
				// is skipped.
				IConnector nextConnector = _connectors.Connectors.FirstOrDefault(x => x.InstanceGuid == Connector.InstanceGuid);
				if (nextConnector != null)
				{
					nextConnector.Settings = ConnectorDll.Connector.Settings;
				}
			}
			catch (Exception e)
			{
				// Any exception is logged to NLog and shown to the user through Logger2 with a
				// formatted warning; it is not rethrown.
				Logger.Error(e.Message);
				string msg = string.Format(Resource.WarningConfigureException, e.Message);
				Logger2.LogError(Resource.WarnMessageTitle, msg, null, null);
			}
		}

		public void Move(MoveDirection direction)
		{
			// The direction is only reported; the subscriber to Moved does the actual reordering.
			ConnectorMoveListBoxItemEventArgs obj = new ConnectorMoveListBoxItemEventArgs(this, direction);
			OnMoved(obj);
		}

		public void ExpanderAction(bool expand)
		{
			ConditionsExpanded = expand;
			SettingsExpanded = expand;
		}

		protected virtual void OnMoved(ConnectorMoveListBoxItemEventArgs args)
		{
			Action<ConnectorMoveListBoxItemEventArgs> action = Moved;
			if (action == null)
			{
				return;
			}
			action(args);
		}

		protected virtual void OnRemoved()
		{
			Action<ConnectorListBoxEventArgs> action = Removed;
			if (action == null)
			{
				return;
			}
			action(new ConnectorListBoxEventArgs(this));
		}

		public void Remove()
		{
			OnRemoved();
		}

		public bool IsEnabled
		{
			get
			{
				// A null Status counts as enabled.
				return (Connector.Status ?? true);
			}
			set
			{
				// Setting the value it already has changes nothing.
				if (value == IsEnabled)
				{
					return;
				}
				Connector.Status = value;
				// Two change notifications are raised, with property names looked up from string
				// resources.
				RaisePropertyChanged(StringResources.GetString(41019));
				RaisePropertyChanged(StringResources.GetString(41037));
			}
		}

		public string InstanceName
		{
			get
			{
				return Connector.InstanceName;
			}
			set
			{
				// The list entry gets the raw value, while Connector stores null for blank input.
				// For example, "  " is written to the entry as is and becomes null on Connector.
				IConnector connector = _connectors.Connectors.First(x => x.InstanceGuid == Connector.InstanceGuid);
				if (connector != null)
				{
					connector.InstanceName = value;
				}
				Connector.InstanceName = (string.IsNullOrWhiteSpace(value) ? null : value);
				RaisePropertyChanged(StringResources.GetString(41034));
			}
		}

		public bool IsExceptionHandler
		{
			get
			{
				// A null flag counts as false.
				return Connector.IsExceptionHandler ?? false;
			}
			set
			{
				// Unlike IsEnabled, there is no equality check, so notification and
				// IsExceptionHandlerChanged fire on every set. Clearing the flag also turns
				// ContinueEnabled on.
				Connector.IsExceptionHandler = value;
				if (!value)
				{
					ContinueEnabled = true;
				}
				RaisePropertyChanged(StringResources.GetString(41049));
				Action<object, EventArgs> handler = IsExceptionHandlerChanged;
				if (handler == null)
				{
					return;
				}
				handler(this, EventArgs.Empty);
			}
		}

		public bool ContinueOnError
		{
			get
			{
				// A null flag counts as false.
				return Connector.ContinueOnError ?? false;
			}
			set
			{
				Connector.ContinueOnError = value;
				RaisePropertyChanged(StringResources.GetString(41066));
			}
		}

		public string SettingsDescription
		{
			get
			{
				return _settingsDescription;
			}
			set
			{
				SetNotifyingProperty(() => SettingsDescription, ref _settingsDescription, value);
			}
		}

		public ICommand SetupConnectorCommand
		{
			get
			{
				return _setupConnectorCommand;
			}
		}

		public ICommand ConnectorRemovedCommand
		{
			get
			{
				return _connectorRemovedCommand;
			}
		}

		public ICommand ConnectorMovedUpCommand
		{
			get
			{
				return _connectorMovedUpCommand;
			}
		}

		public ICommand ConnectorMovedDownCommand
		{
			get
			{
				return _connectorMovedDownCommand;
			}
		}

		public string ConnectorName
		{
			get
			{
				// The display name is the wrapper connector's Description, not the record's Name.
				return ConnectorDll.Connector.Description;
			}
		}

		public BitmapSource Bitmap
		{
			get
			{
				// Null when the wrapper has no Resource.
				return ConnectorDll.Resource?.ActiveIcon;
			}
		}

		public bool SettingsExpanded
		{
			get
			{
				return _settingsExpanded;
			}
			set
			{
				SetNotifyingProperty(() => SettingsExpanded, ref _settingsExpanded, value);
			}
		}

		public bool ConditionsExpanded
		{
			get
			{
				return _conditionsExpanded;
			}
			set
			{
				SetNotifyingProperty(() => ConditionsExpanded, ref _conditionsExpanded, value);
			}
		}

		public bool ContinueEnabled
		{
			get
			{
				return _continueEnabled;
			}
			set
			{
				SetNotifyingProperty(() => ContinueEnabled, ref _continueEnabled, value);
			}
		}

		public bool MoveUpEnabled
		{
			get
			{
				return _moveUpEnabled;
			}
			set
			{
				// Disabling move-up forces the conditions expander open before the new value is
				// stored; an extra notification follows.
				if (!value)
				{
					ConditionsExpanded = true;
				}
				SetNotifyingProperty(() => MoveUpEnabled, ref _moveUpEnabled, value);
				RaisePropertyChanged(StringResources.GetString(41082));
			}
		}

		public bool MoveDownEnabled
		{
			get
			{
				return _moveDownEnabled;
			}
			set
			{
				SetNotifyingProperty(() => MoveDownEnabled, ref _moveDownEnabled, value);
			}
		}

		public string InstanceNameCaption
		{
			// The caption properties below return fixed localized strings from Resource.
			get { return Resource.Configuration_PersonalCode; }
		}

		public string SettingsCaption
		{
			get { return Resource.SETTINGS; }
		}

		public string ConfigureCaption
		{
			get { return Resource.CONFIGURE; }
		}

		public string ContinueExecutionCaption
		{
			get { return Resource.ContinueOnError; }
		}

		public string ContinueExecutionTooltip
		{
			get { return Resource.ContinueOnErrorTooltip; }
		}
	}
}
