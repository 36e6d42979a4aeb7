/*
 * Wraps an IConnectorConnection and the UiConnector that owns it as a bindable view model.
 * IsActive, Name, Description and MaxConnections raise change notifications through the base
 * class's SetNotifyingProperty. The full constructor rejects null arguments, stores both
 * references and then calls Refresh on itself.
 */
using ZallaLor.Client.Ui.Common.ViewModels;
using System.Runtime.CompilerServices;
using Qualeto.Settings.Interfaces;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
    public partial class UiConnectorConnection : ViewModelBase
    {
        /// <summary>
        /// Read-only and set once; both stay null when the parameterless constructor is used.
        /// </summary>
        private readonly UiConnector _parent;
        private readonly IConnectorConnection _connection;

        private bool _isActive;
        private string _name;
        private string _description;
        private int _maxConnections;

        public UiConnectorConnection()
            : base(null)
        {
        }

        public UiConnectorConnection(UiConnector parent, IConnectorConnection connection)
            : base(null)
        {
            if (parent == null)
                throw new System.ArgumentNullException("parent");
            if (connection == null)
                throw new System.ArgumentNullException("connection");

            _parent = parent;
            _connection = connection;

            // Called only after both fields are assigned, so Refresh can read Parent and
            // Connection.
            Refresh(this);
        }

        public UiConnector Parent
        {
            get { return _parent; }
        }

        public IConnectorConnection Connection
        {
            get { return _connection; }
        }

        /// <summary>
        /// The lambda names the property for the notification, so renaming a property here keeps
        /// its notification in step.
        /// </summary>
        public bool IsActive { get { return _isActive; } set { SetNotifyingProperty(() => IsActive, ref _isActive, value); } }
        public string Name { get { return _name; } set { SetNotifyingProperty(() => Name, ref _name, value); } }
        public string Description { get { return _description; } set { SetNotifyingProperty(() => Description, ref _description, value); } }
        public int MaxConnections { get { return _maxConnections; } set { SetNotifyingProperty(() => MaxConnections, ref _maxConnections, value); } }
    }
}
