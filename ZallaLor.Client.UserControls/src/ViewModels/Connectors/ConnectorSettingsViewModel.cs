/*
 * Keeps a list of connector steps, one view model per connector in the output settings' connector
 * set, in step with that set, and lists the container's connectors as available ones. Steps come
 * from the constructor, SetTemplate or the public AddConnector, and all of them pass through the
 * private AddConnector, which routes each step's Removed, Moved and IsExceptionHandlerChanged
 * events back to handlers here. After each change to the list, the move buttons and the
 * continue-on-error state of the steps are worked out again. The set itself is created the first
 * time it is needed.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Qualeto.Connectors;
using Qualeto.Types;
using ZallaLor.Client.Settings.Classes;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors
{
    public partial class ConnectorSettingsViewModel : ViewModelBase
    {
        private readonly IConnectorsContainer _connectorsContainer;
        /// <summary>
        /// Replaced by SetTemplate, so every later change goes to the settings passed last.
        /// </summary>
        private IOutputSettings _outputSettings;
        /// <summary>
        /// Created by AddConnectors when the settings have no set yet, and replaced by SetTemplate;
        /// moves and StoreMetadata go through it.
        /// </summary>
        private IConnectors _connectors;
        /// <summary>
        /// True only while SetTemplate fills the list, so SetContinueOnErrorState runs once at the
        /// end rather than once per added step.
        /// </summary>
        private bool _loadingTemplate;
        private bool _isExpandedAll;
        private bool _isCollapsed;

        /// <summary>
        /// Steps in run order; ConnectorMoved moves a step and its connector in the set by the same
        /// index, so the two must keep the same order.
        /// </summary>
        private ThreadSafeObservableCollection<ConnectorToExecuteViewModel> _connectorsToExecute;
        private readonly ObservableCollection<IQualetoConnectorWrapper> _availableConnectors;
        private readonly ICommand _collapseSettingsCommand;
        private readonly ICommand _expandSettingsCommand;

        public ConnectorSettingsViewModel() : base(null)
        {
        }

        public ConnectorSettingsViewModel(IOutputSettings outputSettings) : base(null)
        {
            _connectors = outputSettings.Connectors;
            _connectorsContainer = outputSettings.ConnectorsContainer;
            _outputSettings = outputSettings;

            _availableConnectors = new ObservableCollection<IQualetoConnectorWrapper>();
            _connectorsToExecute = new ThreadSafeObservableCollection<ConnectorToExecuteViewModel>();

            //Initialize all modules within the OutputSetting
            if (_outputSettings?.Connectors != null)
            {
                if (_connectorsToExecute == null)
                {
                    _connectorsToExecute = new ThreadSafeObservableCollection<ConnectorToExecuteViewModel>();
                }

                if (_outputSettings.Connectors != null)
                {
                    _outputSettings.Connectors = outputSettings.Connectors;
                    _outputSettings.Connectors.RootElement = outputSettings.RootElement;
                }

                // Each step gets a new XmlConnector that copies the connector's fields and
                // settings.
                foreach (var connector in GetConnectorsOrderFromExecute(_outputSettings.Connectors) ?? Enumerable.Empty<IConnector>())
                {
                    XmlConnector conn = new XmlConnector();
                    conn.Name = connector.Name;
                    conn.InstanceName = connector.InstanceName;
                    conn.Guid = connector.Guid;
                    conn.InstanceGuid = connector.InstanceGuid;
                    conn.ConnectorVersion = connector.ConnectorVersion;
                    conn.IsExceptionHandler = connector.IsExceptionHandler;
                    conn.Status = connector.Status;
                    conn.ContinueOnError = connector.ContinueOnError;
                    conn.Settings = connector.Settings;

                    // A connector whose name the container has no wrapper for gets no step.
                    var readedConector = _connectorsContainer?.GetWrapper(conn.Name);
                    if (readedConector != null)
                        AddConnector(_outputSettings.Connectors, conn, readedConector);
                }
            }

            // Both commands are enabled only while there is at least one step.
            _collapseSettingsCommand = new DelegateCommand(CollapseSettings, o => ConnectorsToExecute.Any());
            _expandSettingsCommand = new DelegateCommand(ExpandSettings, o => ConnectorsToExecute.Any());
            LoadAvailableConnectors();
            // The view starts collapsed.
            _isExpandedAll = false;
            _isCollapsed = true;
        }

        /// <summary>
        /// Opens every step's expander, then records the expanded state for the view.
        /// </summary>
        private void ExpandSettings(object obj)
        {
            foreach (var connectorToExecuteViewModel in ConnectorsToExecute)
                connectorToExecuteViewModel.ExpanderAction(true);

            IsExpandedAll = true;
            IsCollapsed = false;
        }

        /// <summary>
        /// Raises the change notice on every set, even when the value is the same.
        /// </summary>
        public bool IsExpandedAll
        {
            get { return _isExpandedAll; }
            set
            {
                _isExpandedAll = value;
                OnPropertyChanged(() => IsExpandedAll);
            }
        }

        public bool IsCollapsed
        {
            get { return _isCollapsed; }
            set
            {
                _isCollapsed = value;
                OnPropertyChanged(() => IsCollapsed);
            }
        }

        private void CollapseSettings(object obj)
        {
            foreach (var connectorToExecuteViewModel in ConnectorsToExecute)
                connectorToExecuteViewModel.ExpanderAction(false);

            IsExpandedAll = false;
            IsCollapsed = true;
        }

        /// <summary>
        /// Fills the available list from the container's values in their own order, but holds back
        /// the connector whose name matches DocumentStorage (invariant culture, case ignored) and
        /// inserts it at index 0 so it is listed first. When the container has no connectors, the
        /// list stays empty.
        /// </summary>
        private void LoadAvailableConnectors()
        {
            Qualeto.Connectors.QualetoConnectorWrapper documentStorageConnector = null;
            if (_connectorsContainer.Connectors == null)
                return;
            foreach (var connector in _connectorsContainer.Connectors.Select(con => con.Value))
            {
                if (string.Compare(connector.GetName(), Qualeto.Connectors.Consts.ConnectorNames.DocumentStorage, StringComparison.InvariantCultureIgnoreCase) == 0)
                    documentStorageConnector = connector;
                else
                    AvailableConnectors.Add(connector);
            }
            if (documentStorageConnector != null)
                AvailableConnectors.Insert(0, documentStorageConnector);
        }

        /// <summary>
        /// Adds a new step for the chosen connector: the set is created if needed, and the
        /// connector's name and Guid both take the wrapper's Guid, with a new instance Guid. The
        /// container is told which instance number this is, which is one more than the steps that
        /// already have that name (current culture, case ignored); with two such steps it gets 3.
        /// The connector then goes into the set and the step list.
        /// </summary>
        public void AddConnector(IQualetoConnectorWrapper connectorWrapper)
        {
            AddConnectors();
            var conn = new XmlConnector
            {
                Name = connectorWrapper.Guid,
                Guid = connectorWrapper.Guid,
                ConnectorVersion = connectorWrapper.Connector?.Version,
                InstanceGuid = Guid.NewGuid().ToString(StringResources.GetString(41000))
            };

            try
            {
                conn.Status = true;

                _connectorsContainer.InstanceAdded(conn.Name, ConnectorsToExecute.Count(con => string.Compare(con.Connector.Name, conn.Name, StringComparison.CurrentCultureIgnoreCase) == 0) + 1);
                _outputSettings.Connectors.AddConnector(conn);
                AddConnector(_outputSettings.Connectors, conn, connectorWrapper);
            }
            catch (Exception)
            {
                // On failure the exception is always rethrown; if the set is left with no
                // connectors, the settings lose the set, so the set AddConnectors made just for
                // this connector is not kept empty.
                if (GetConnectorsOrderFromExecute(_outputSettings.Connectors) == null)
                {
                    throw;
                }

                if (!GetConnectorsOrderFromExecute(_outputSettings.Connectors).Any())
                {
                    _outputSettings.Connectors = null;
                }
                throw;
            }
        }

        /// <summary>
        /// Shows a step of the set: its view model joins the list (the moves, removal and exception-handler changes
        /// of the step come back here), then the move buttons and the continue-on-error state follow the new list.
        /// </summary>
        private void AddConnector(IConnectors connectors, IConnector connector, IQualetoConnectorWrapper connectorWrapper)
        {
            var step = new ConnectorToExecuteViewModel(connectors, connector, connectorWrapper, _connectorsContainer);
            step.Removed += ConnectorRemoved;
            step.Moved += ConnectorMoved;
            step.IsExceptionHandlerChanged += IsExceptionHandlerChanged;
            // New steps go last, and SetMoveFlags runs after the add, so the step that was last
            // before gets its move-down button back.
            _connectorsToExecute.Add(step);
            SetMoveFlags();
            SetContinueOnErrorState();
        }

        /// <summary>
        /// Creates the set only when there are settings without one, built on the settings' root
        /// element or, if there is none, on a new element named RootNode. _connectors is pointed at
        /// the new set so later moves and StoreMetadata reach it.
        /// </summary>
        private void AddConnectors()
        {
            if (_outputSettings == null)
                return;

            if (_outputSettings.Connectors != null)
                return;
            _outputSettings.Connectors = new XmlConnectors(_outputSettings.RootElement ?? new System.Xml.Linq.XElement(XmlConnectors.RootNode));
            _connectors = _outputSettings.Connectors;
        }

        public ObservableCollection<IQualetoConnectorWrapper> AvailableConnectors => _availableConnectors;

        public ThreadSafeObservableCollection<ConnectorToExecuteViewModel> ConnectorsToExecute => _connectorsToExecute;

        public ICommand CollapseSettingsCommand => _collapseSettingsCommand;

        public ICommand ExpandSettingsCommand => _expandSettingsCommand;

        public string ConnectorSettingsCaption => LocalizableCaptions.ConnectorSettings;

        public string AvailableConnectorCaption => LocalizableCaptions.AvailableConnectors;

        public string ConnectorsToExecuteCaption => LocalizableCaptions.ConnectorsToExecute;

        /// <summary>
        /// Write-only; it creates the set first so the flag has a set to be stored on.
        /// </summary>
        public bool StoreMetadata
        {
            set
            {
                AddConnectors();
                _connectors.StoreMetadata = value;
            }
        }

        /// <summary>
        /// Loads the steps from other settings and throws ArgumentNullException when none are
        /// given. A connector with no wrapper in the container is marked with Status false and gets
        /// no step; the others take the wrapper's current version.
        /// </summary>
        public void SetTemplate(IOutputSettings outputSettings)
        {
            _loadingTemplate = true;
            try
            {
                _outputSettings = outputSettings ?? throw new ArgumentNullException("outputSettings");
                _connectors = outputSettings.Connectors;

                _connectorsToExecute.Clear();
                // When the settings have no set, the list stays empty; the finally block still
                // runs.
                if (GetConnectorsOrderFromExecute(_outputSettings.Connectors) == null)
                    return;
                foreach (var connector in GetConnectorsOrderFromExecute(_outputSettings.Connectors))
                {
                    var availableConnector = _connectorsContainer.GetWrapper(connector.Name);
                    if (availableConnector == null)
                    {
                        connector.Status = false;
                        continue;
                    }

                    //Update the avaliable connector
                    connector.ConnectorVersion = availableConnector.Connector?.Version;
                    AddConnector(outputSettings.Connectors, connector, availableConnector);
                }
            }
            finally
            {
                // Runs on every exit, including the early return and a thrown exception, so the
                // flag is cleared and the continue-on-error state is set once for the whole list.
                _loadingTemplate = false;
                SetContinueOnErrorState();
            }
        }

        /// <summary>
        /// Every exception-handler step may have continue-on-error changed, except the last one in
        /// the list, which is forced off and locked. With steps A (handler), B and C (handler), A
        /// and C are first enabled, then C is set to false and disabled, and A stays enabled. Steps
        /// that are not handlers are left untouched, and with no handler nothing changes.
        /// </summary>
        private void SetContinueOnErrorState()
        {
            if (_loadingTemplate)
                return;

            ConnectorToExecuteViewModel validator = null;
            foreach (var c in ConnectorsToExecute.Where(c => c.IsExceptionHandler))
            {
                c.ContinueEnabled = true;
                validator = c;
            }

            if (validator == null)
                return;
            validator.ContinueOnError = false;
            validator.ContinueEnabled = false;
        }

        /// <summary>
        /// The connectors of the set in the order they run (null for no set, or a set whose last connector was removed).
        /// </summary>
        private static IEnumerable<IConnector> GetConnectorsOrderFromExecute(IConnectors connectors)
        {
            return connectors?.Connectors;
        }

        private void IsExceptionHandlerChanged(object sender, EventArgs obj)
        {
            SetContinueOnErrorState();
        }

        /// <summary>
        /// Removes the step and its connector, then sets the continue-on-error state again, since
        /// the removed step may have been the last handler.
        /// </summary>
        private void ConnectorRemoved(ConnectorListBoxEventArgs args)
        {
            var connectorListBoxItem = args.ConnectorToExecuteViewModel;
            RemoveConnectorListBoxItem(connectorListBoxItem.Connector);
            SetContinueOnErrorState();
        }

        /// <summary>
        /// Finds the step by reference to its connector, takes it out of the list and the connector
        /// out of the set, and copies the set's root element back to the settings when there is
        /// one. Unknown connectors are ignored.
        /// </summary>
        private void RemoveConnectorListBoxItem(IConnector connector)
        {
            var conn = _connectorsToExecute.SingleOrDefault(c => c.Connector == connector);
            if (conn == null)
                return;
            _connectorsToExecute.Remove(conn);
            _outputSettings.Connectors.RemoveConnector(conn.Connector);
            if (_connectors.RootElement != null)
                _outputSettings.RootElement = _connectors.RootElement;
            SetMoveFlags();
        }

        /// <summary>
        /// Enables every button, then turns off moving up for the first step and moving down for
        /// the last; a single step can move neither way, and an empty list needs nothing.
        /// </summary>
        private void SetMoveFlags()
        {
            foreach (ConnectorToExecuteViewModel c in _connectorsToExecute)
            {
                c.MoveUpEnabled = true;
                c.MoveDownEnabled = true;
            }
            if (_connectorsToExecute.Count == 1)
            {
                _connectorsToExecute[0].MoveUpEnabled = false;
                _connectorsToExecute[0].MoveDownEnabled = false;
            }
            else
            {
                if (_connectorsToExecute.Count > 1)
                {
                    _connectorsToExecute[0].MoveUpEnabled = false;
                    _connectorsToExecute[_connectorsToExecute.Count - 1].MoveDownEnabled = false;
                }
            }
        }

        /// <summary>
        /// Uses the step's index in the list as the index in the set too: a step at index 2 moved
        /// Down gives MoveConnector(2, 3) and Move(2, 3). The buttons turned off at the ends keep
        /// the target index inside the list.
        /// </summary>
        private void ConnectorMoved(ConnectorMoveListBoxItemEventArgs args)
        {
            var connector = args.ConnectorToExecuteViewModel;
            if (connector == null)
                return;
            int index = _connectorsToExecute.IndexOf(connector);
            switch (args.Direction)
            {
                case MoveDirection.Down:
                    {
                        int fromIndex = index;
                        int toIndex = index + 1;
                        _connectors.MoveConnector(fromIndex, toIndex);
                        _connectorsToExecute.Move(fromIndex, toIndex);
                        break;
                    }
                case MoveDirection.Up:
                    {
                        int fromIndex = index;
                        int toIndex = index - 1;
                        _connectors.MoveConnector(fromIndex, toIndex);
                        _connectorsToExecute.Move(fromIndex, toIndex);
                        break;
                    }
            }
            // Flags are worked out again after any move, and the moved step's new button state is
            // copied into the arguments so the sender can read it.
            SetMoveFlags();
            SetContinueOnErrorState();
            args.MoveUpEnabled = connector.MoveUpEnabled;
            args.MoveDownEnabled = connector.MoveDownEnabled;
        }
    }
}
