/*
 * Drives the login dialog: the user picks a named connection, and LoginCommand reads that
 * connection's server address, three ports and stored credentials, builds a Connection and
 * requests a ticket from the server on a background task. A successful ticket request raises
 * LoggedInEvent with the new connection. A user-initiated cancel either stops the running request
 * or, when idle, raises CancelledEvent to close the dialog. The chosen connection id is written
 * back into the shared settings object so it is remembered.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Qualeto.Connector.RenmeNex.Api.Classes;
using Qualeto.Connector.RenmeNex.Api.Interfaces;
using Qualeto.Connector.RenmeNex.Helpers;
using Qualeto.Connector.RenmeNex.Properties;
using NLog;
using ZallaLor.Client.Ui.Common;
using ZallaLor.Client.Ui.Common.ViewModels;

namespace Qualeto.Connector.RenmeNex.ViewModels
{
    public class LoginViewModel : ViewModelBase
    {
        private readonly IConnectionServices _connectionServices;
        private readonly RenmeNexConnectorSettingsBase _settings;
        private CancellationTokenSource _cancellationTokenSource;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public event Action<object, LoggedInEventArgs> LoggedInEvent;
        public event Action<object, EventArgs> CancelledEvent;
        public string Connection => _settings.Connection;

        public LoginViewModel() : base(null)
        {
        }

        public LoginViewModel(Window owner, IConnectionServices connectionServices, RenmeNexConnectorSettingsBase settings) : base(owner)
        {
            _connectionServices = connectionServices;
            _settings = settings;

            LoginCommand = new RelayCommand(LoginAsync, o => CanLoginAsync());
            CancelCommand = new RelayCommand(DoCancel);

            // A blank or whitespace id is stored as null, so CanLoginAsync stays false until the
            // user picks a real connection.
            _connectionId = string.IsNullOrWhiteSpace(_settings.ConnectionId) ? null : _settings.ConnectionId;
        }

        private string _connectionId;

        public string ConnectionId
        {
            get => _connectionId;
            set
            {
                // Unchanged values and ids that the connection service does not list are ignored,
                // so the settings only ever hold a known id together with its matching Connection
                // value.
                if (_connectionId == value || !Connections.ContainsKey(value))
                    return;

                _connectionId = value;
                _settings.Connection = Connections[value];
                _settings.ConnectionId = value;

                OnPropertyChanged(nameof(Connection));
                OnPropertyChanged(nameof(ConnectionId));
            }
        }

        public ICommand LoginCommand { get; }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// Asks the connection service again on every read, not from a cache; on failure it logs,
        /// alerts the user and returns null.
        /// </summary>
        public IReadOnlyDictionary<string, string> Connections
        {
            get
            {
                try
                {
                    return _connectionServices.GetConnections();
                }
                catch (Exception e)
                {
                    Logger.Error(e.Message);
                    TelerikWindowManager.Alert(e.Message, e.Message, null, Resources.OkButtonLabel);
                    return null;
                }
            }
        }

        /// <summary>
        /// IsBusy is part of the check, so the login button is disabled while a ticket request is
        /// running.
        /// </summary>
        private bool CanLoginAsync() => !string.IsNullOrEmpty(ConnectionId) && !IsBusy;

        /// <summary>
        /// Each precondition failure (no server address, no credentials, or access denied while
        /// reading credentials) shows an alert and returns before IsBusy is set, so no busy state
        /// is left behind.
        /// </summary>
        private async void LoginAsync(object obj)
        {
            // A fresh source per attempt, so a cancel from an earlier attempt cannot affect this
            // one.
            _cancellationTokenSource = new CancellationTokenSource();

            var url = _connectionServices.GetString(_settings.ConnectionId, "Server");
            if (string.IsNullOrWhiteSpace(url))
            {
                TelerikWindowManager.Alert("RenmeNex", Resources.RenmeNexServerNotFound, null, Resources.OkButtonLabel);
                return;
            }

            var port = _connectionServices.GetInteger(_settings.ConnectionId, "Content Service Port");
            var identityPort = _connectionServices.GetInteger(_settings.ConnectionId, "Identity Service Port");
            var licensePort = _connectionServices.GetInteger(_settings.ConnectionId, "Web Service Port");

            Connection connection;
            NetworkCredential credential;
            try
            {
                credential = _connectionServices.GetCredential(_settings.ConnectionId, "Credentials");
                if (credential == null)
                {
                    TelerikWindowManager.Alert("RenmeNex", Resources.CredentialsNotSet, null, Resources.OkButtonLabel);
                    return;
                }
                connection = new Connection(new ResponseParser(), new RequestWrapper(null), 
                    url, port, identityPort, licensePort);
            }
            catch (UnauthorizedAccessException ex)
            {
                TelerikWindowManager.Alert("RenmeNex", ex.Message, null, Resources.OkButtonLabel);
                return;
            }
            
            IsBusy = true;

            try
            {
                // The same token is passed to Task.Run and to GetTicket, so a cancel stops the
                // request whether or not it has started; either way it ends as
                // OperationCanceledException.
                await Task.Run(async () =>
                    {

                        await connection.GetTicket(credential.UserName, credential.Password, _cancellationTokenSource.Token);
                    },
                    _cancellationTokenSource.Token);
                // Reached only after GetTicket completes without throwing.
                OnLoggedInEvent(connection);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                IsBusy = false;
                // The inner exception's message is preferred because the useful cause is often
                // wrapped; the outer message is used when there is none.
                Logger.Error(ex.InnerException?.Message ?? ex.Message);
                TelerikWindowManager.Alert("RenmeNex", ex.InnerException?.Message ?? ex.Message, null,
                        Resources.OkButtonLabel);
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// One button serves two roles: while busy it cancels the pending request, and the catch
        /// above swallows that cancel silently; when idle it tells the owner to close.
        /// </summary>
        private void DoCancel(object obj)
        {
            if (IsBusy)
            {
                _cancellationTokenSource.Cancel();
            }
            else
                OnCancelledEvent();
        }

        private void OnLoggedInEvent(Connection connection)
        {
            LoggedInEvent?.Invoke(this, new LoggedInEventArgs(connection));
        }

        private void OnCancelledEvent()
        {
            CancelledEvent?.Invoke(this, EventArgs.Empty);
        }

        private bool _isBusy;

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                SetNotifyingProperty(() => IsBusy, ref _isBusy, value);
            }
        }

        public string IsBusyContent => Resources.Connecting;

        #region Resources

        public string CancelButtonCaption => Resources.Cancel;
        public string LogInButtonCaption => Resources.Login;
        public string ConnectionTypeCaption => Resources.ConnectionTypeCaption;

        #endregion
    }
}
