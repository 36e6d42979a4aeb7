/*
 * Drives the setup window's content by first showing a login control. Once that control reports a
 * successful login, the content is replaced with a settings control built on the new connection
 * and the same settings object. Saved and cancelled notifications from the controls are re-raised
 * from this view model as SavedEvent and CancelledEvent.
 */
namespace Qualeto.Connector.RenmeNex.ViewModels
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using Qualeto.Connector.RenmeNex.Helpers;
    using Qualeto.Connector.RenmeNex.Views.UserControls;
    using ZallaLor.Client.Ui.Common.ViewModels;

    public class SetupViewModel : ViewModelBase
    {
        private LoginControl _loginControl;
        private readonly RenmeNexConnectorSettings _settings;
        private readonly IConnectionServices _connectionServices;
        private ContentControl _content;

        public event Action<object, EventArgs> SavedEvent;
        public event Action<object, EventArgs> CancelledEvent;

        public ContentControl Content
        {
            get => _content;
            set
            {
                _content = value;
                OnPropertyChanged(nameof(Content));
            }
        }

        public SetupViewModel() : base(null) {}

        public SetupViewModel(Window owner, IConnectionServices connectionServices, RenmeNexConnectorSettings settings) : base(owner)
        {
            _connectionServices = connectionServices;
            _settings = settings;
            CreateLoginControl();
        }

        private void CreateLoginControl()
        {
            _loginControl = new LoginControl(Owner, _connectionServices, _settings);
            _loginControl.LoggedInEvent += LoggedInEventHandler;
            _loginControl.CancelledEvent += CancelledEventHandler;
            Content = _loginControl;
        }

        /// <summary>
        /// Runs when login succeeds; the connection from the event arguments is passed to the
        /// settings control that takes the login control's place.
        /// </summary>
        private void LoggedInEventHandler(object sender, LoggedInEventArgs args)
        {
            var settingsControl = new SettingsControl(Owner, args.Connection, _settings);
            settingsControl.SavedEvent += SavedEventHandler;
            settingsControl.CancelledEvent += CancelledEventHandler;
            Content = settingsControl;
            _loginControl = null;
        }

        /// <summary>
        /// Shared by both controls, so a cancel at either stage raises CancelledEvent with fresh
        /// arguments, while a save passes its own arguments through.
        /// </summary>
        private void CancelledEventHandler(object arg1, EventArgs arg2)
        {
            CancelledEvent?.Invoke(this, new EventArgs());
        }

        private void SavedEventHandler(object arg1, EventArgs arg2)
        {
            SavedEvent?.Invoke(this, arg2);
        }

        public string FormTitle => Properties.Resources.RenmeNex;
    }
}
