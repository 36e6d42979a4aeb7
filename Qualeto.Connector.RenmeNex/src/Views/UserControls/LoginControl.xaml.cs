/*
 * A login user control that wraps LoginViewModel and re-raises its logged-in and cancelled events
 * with the control itself as sender. It never reports unsaved changes, and it passes saving on to
 * its content when that content is itself savable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Qualeto.Connector.RenmeNex.Helpers;
using Qualeto.Connector.RenmeNex.ViewModels;
using Qualeto.Types;
using ZallaLor.Client.Ui.Common;

namespace Qualeto.Connector.RenmeNex.Views.UserControls
{
    public partial class LoginControl : ISavableUserControl
    {
        public bool Modified
        {
            // Always false, so this control never reports unsaved edits to its container.
            get => false;
        }

        public event Action<object, LoggedInEventArgs> LoggedInEvent;
        public event Action<object, EventArgs> CancelledEvent;

        public LoginControl()
        {
            InitializeComponent();
            Panel.SetZIndex(BusyIndicator, 1);
        }

        public LoginControl(Window owner, IConnectionServices connectionServices, RenmeNexConnectorSettingsBase settings)
            : this()
        {
            var vm = new LoginViewModel(owner, connectionServices, settings);
            vm.LoggedInEvent += LoggedInEventHandler;
            vm.CancelledEvent += CancelledEventHandler;
            DataContext = vm;
        }

        private void CancelledEventHandler(object arg1, EventArgs arg2)
        {
            CancelledEvent?.Invoke(this, EventArgs.Empty);
        }

        private void LoggedInEventHandler(object arg1, LoggedInEventArgs arg2)
        {
            LoggedInEvent?.Invoke(this, arg2);
        }

        public bool Save()
        {
            // True when the content is not an ISavableUserControl; otherwise returns the content's
            // own Save result.
            return !(Content is ISavableUserControl suc) || suc.Save();
        }
    }
}
