using System;
using System.Security;
using System.Windows;
using System.Windows.Input;
using Caliburn.Micro;
using ZallaLor.Client.Common;
using ZallaLor.Client.Settings.Interfaces;
using ZallaLor.Client.Ui.Common.ViewModels;
using ZallaLor.Client.UserControls.Properties;
using ZallaLor.SystemTypes.Interfaces;

namespace ZallaLor.Client.UserControls.ViewModels
{
    /// <summary>
    /// Dialog view model to allow the user to log on to one or more ZallaLor installations.
    /// </summary>
    public partial class LoginViewModel : Screen, IAuthenticationScreen
    {
        #region Fields

        private readonly IWindowManager _windowManager;
        private readonly IUserSessionSettings _userSessionSettings;
        private readonly IPersistence<IUserSessionSettings> _persistence;
        private readonly IConcurrentSessionSettings _concurrentSessionSettings;
        private readonly IPersistence<IConcurrentSessionSettings> _concurrentSessionPersistence;

        private string _domain;
        private bool _showDomain;
        private string _userName;
        private bool _rememberMe;
        private bool _showRememberMe;
        private readonly ICommand _loginCommand;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor called by WPF designer.
        /// </summary>
        public LoginViewModel()
        {
            // The designer instance has no settings or window manager, so both options are shown
            // to make the full layout visible.
            ShowDomain = true;
            ShowRememberMe = true;
        }

        /// <summary>
        /// The constructor that initializes the DataModel with a specific IWindowManager, the user session settings,
        /// the concurrent session settings and their persistence.
        /// </summary>
        /// <param name="windowManager">The window manager</param>
        /// <param name="userSessionSettings">User session settings</param>
        /// <param name="persistence">Persistence for the user session settings</param>
        /// <param name="concurrentSessionSettings">Concurrent multi-user session settings</param>
        /// <param name="concurrentSessionPersistence">Persistence for the concurrent multi-user session settings</param>
        public LoginViewModel(IWindowManager windowManager, IUserSessionSettings userSessionSettings, IPersistence<IUserSessionSettings> persistence, IConcurrentSessionSettings concurrentSessionSettings, IPersistence<IConcurrentSessionSettings> concurrentSessionPersistence)
        {
            _windowManager = windowManager;
            _userSessionSettings = userSessionSettings;
            _concurrentSessionSettings = concurrentSessionSettings;
            _persistence = persistence;
            _concurrentSessionPersistence = concurrentSessionPersistence;

            // Which stored credentials are preloaded depends on the licensing mode; Enterprise and
            // UniversalClient start with empty fields.
            switch (BuildSystem.CapturePackType)
            {
                case CapturePackType.Desktop:
                case CapturePackType.DesktopClient:
                    UserName = _userSessionSettings.Username;
                    if (_userSessionSettings.Password != null)
                        Password = _userSessionSettings.Password.Copy();
                    break;
                case CapturePackType.Concurrent:
                    UserName = _concurrentSessionSettings.Username;
                    // The concurrent settings keep the password as plain text, so it is rebuilt
                    // into a SecureString one character at a time.
                    if (!string.IsNullOrEmpty(_concurrentSessionSettings.Password))
                    {
                        Password = new SecureString();
                        var password = _concurrentSessionSettings.Password;
                        for (var i = 0; i < password.Length; i++)
                            Password.AppendChar(password[i]);
                    }
                    break;
                case CapturePackType.LocalServer:
                    break;
                case CapturePackType.Cloud:
                    break;
            }

            // The command is bound to key events; only a KeyEventArgs carrying Enter triggers a
            // login, anything else is ignored.
            _loginCommand = new RelayCommand(LoginExecute);
        }

        #endregion Constructors

        private void LoginExecute(object obj)
        {
            if (!(obj is KeyEventArgs eventArgs))
                return;

            if (eventArgs.Key == Key.Enter)
                Login();
        }

        protected override void OnViewReady(object view)
        {
            DisplayName = Resources.Login;
            View = view;
        }

        public override void CanClose(Action<bool> callback)
        {
            // Credentials are written back only when the dialog closed through Login; Cancel or
            // closing the window leaves the stored values untouched.
            if (DialogResult == true)
            {
                switch (BuildSystem.CapturePackType)
                {
                    case CapturePackType.Desktop:
                    case CapturePackType.DesktopClient:
                        _userSessionSettings.Username = UserName;
                        // With no password typed, an empty SecureString is stored so the saved
                        // Remote password is never left null.
                        if (Password == null) Password = new SecureString();
                        _userSessionSettings.Password = Password.Copy();
                        _userSessionSettings.Save();
                        // The settings object is saved first and then handed to the persistence
                        // layer; both steps run for every successful Remote login, whatever
                        // RememberMe says.
                        _persistence.Persist(_userSessionSettings);
                        break;

                    case CapturePackType.Concurrent:
                        // Concurrent credentials are kept only when RememberMe is ticked and both
                        // a user name and a password were entered.
                        if (Password != null && !string.IsNullOrEmpty(UserName) && RememberMe)
                        {
                            try
                            {
                                _concurrentSessionSettings.Username = UserName;
                                // The password leaves the SecureString here and is stored as plain
                                // text.
                                _concurrentSessionSettings.Password = Password.AsPlainText();
                                _concurrentSessionSettings.Save();
                                _concurrentSessionPersistence.Persist(_concurrentSessionSettings);
                            }
                            catch (Exception)
                            {
                                // Don't care
                            }
                        }
                        break;

                    case CapturePackType.LocalServer:
                        break;
                }
            }

            // Closing is never refused by this dialog.
            callback(true);
        }

        #region Methods

        /// <summary>
        /// Logs in with the current credentials.
        /// </summary>
        public void Login()
        {
            // Setting DialogResult closes the dialog; resetting it to null right after leaves the
            // reused instance ready for the next ShowLogin call.
            DialogResult = true;
            DialogResult = null;
        }

        /// <summary>
        /// Cancels the login process.
        /// </summary>
        public void Cancel()
        {
            DialogResult = false;
            DialogResult = null;
        }

        #endregion Methods

        #region Properties

        /// <summary>
        /// Gets a value which indicates whether or not the logon button should be enabled.
        /// </summary>
        public bool CanLogin => !UserName.IsNullOrWhiteSpace();

        /// <summary>
        /// Gets or sets the domain name.
        /// </summary>
        public string Domain
        {
            get => _domain;
            set
            {
                _domain = value;
                NotifyOfPropertyChange(() => Domain);
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates whether domain information should be shown.
        /// </summary>
        public bool ShowDomain
        {
            get => _showDomain;
            set
            {
                _showDomain = value;
                NotifyOfPropertyChange(() => ShowDomain);
            }
        }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        public string UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                NotifyOfPropertyChange(() => UserName);
                // CanLogin is derived from UserName, so the view has to be told it changed too.
                NotifyOfPropertyChange(() => CanLogin);
            }
        }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string BoundPassword
        {
            // The getter always returns null, so the plain-text password is never read back into
            // the view.
            get => null;
            set
            {
                // Each assignment replaces Password with a fresh SecureString built from the bound
                // text.
                Password = new SecureString();
                var s = value;
                for (var i = 0; i < s.Length; i++)
                    Password.AppendChar(s[i]);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether or not to remember the user name and password.
        /// </summary>
        public bool RememberMe
        {
            get => _rememberMe;
            set
            {
                _rememberMe = value;
                NotifyOfPropertyChange(() => RememberMe);
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates whether or not to allow the user to remember their
        /// credentials.
        /// </summary>
        public bool ShowRememberMe
        {
            get => _showRememberMe;
            set
            {
                _showRememberMe = value;
                NotifyOfPropertyChange(() => ShowRememberMe);
            }
        }

        /// <summary>
        /// Gets or sets the secure string password.
        /// </summary>
        public SecureString Password { get; set; }

        #endregion Properties

        #region IScreen members

        /// <summary>
        /// Shows the login dialog to the user.
        /// </summary>
        /// <param name="showDomain">Indicates whether or not the domain name information should be shown.</param>
        /// <param name="showRememberMe">Indicates whether or not to display the 'remember me' option.</param>
        /// <param name="isFailedLogin">Indicates that a previous login failed, so an error message is shown first.</param>
        /// <returns>True if the user chose to log in; otherwise false.</returns>
        public bool ShowLogin(bool showDomain, bool showRememberMe, bool isFailedLogin)
        {
            if (isFailedLogin)
                Tools.ShowMessageBox(Resources.InvalidUserNameOrPassword, Resources.Login);

            ShowDomain = showDomain;
            ShowRememberMe = showRememberMe;
            // The password is cleared when the caller reports a failed login, so the rejected text
            // is not reused; otherwise the preloaded or last entered password stays.
            if (isFailedLogin)
                Password = null;

            var result = _windowManager.ShowDialog(this);
            // A dialog closed without a result counts as not logged in.
            return result ?? false;
        }

        /// <summary>
        /// Answers the web service's request for credentials (IWebService.GetLoginDetails): the stored ones until
        /// they are refused, else those entered in the dialog, which is told when the last ones were refused.
        /// </summary>
        public bool GetLoginDetails(object sender, out string username, out string password, bool isFailedLogin)
        {
            var answered = !isFailedLogin && CanLogin && Password?.Length > 0 || ShowLogin(false, true, isFailedLogin);
            username = UserName;
            password = Password?.AsPlainText();
            return answered;
        }

        #endregion IScreen members

        #region Bindings

        public ICommand LoginCommand => _loginCommand;
        public string DomainCaption => Resources.Domain;
        public string UsernameCaption => Resources.User;
        public string PasswordCaption => Resources.Password;
        public string LoginCaption => Resources.Login;
        public string CancelCaption => Resources.Cancel;
        public string RememberMeCaption => Resources.RememberMe;
        public static System.Windows.Media.SolidColorBrush ThemeColor => Tools.ToBrush(Tools.GetThemeColorName());
        #endregion Bindings
    }
}
