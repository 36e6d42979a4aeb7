/*
 * Edits one connection property inside the connection edit window. UpdateProperties turns the
 * property definition's type into Is* flags, and the view uses those flags to pick the editor; the
 * typed values sit in matching fields. For OAuth2 properties it keeps an OAuth2Parameters object
 * and moves its grant type onto one the definition allows. It also runs the authorization-code
 * flow: GetOAuth2RequestUrl builds the authorize URL, and Authorize opens it, exchanges the
 * returned code for an access token and stores that token through SqlConnectorConnections.
 * GetOAuth2AuthorizeButtonValue reads the stored token back to label the button, and the
 * constructors set the definition before UpdateProperties reads it.
 */
using ZallaLor.Client.Ui.Common.Command;
using ZallaLor.Client.Ui.Common.ViewModels;
using Qualeto;
using Caliburn.Micro;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Windows.Input;

namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
    public class ConnectionPropertyViewModel : ViewModelBase, IConnectionString
    {
        #region Fields

        /// <summary>
        /// Fixes the name, description, type and OAuth2 settings. It is null after the
        /// parameterless constructor, which does not call UpdateProperties, so every Is* flag stays
        /// false there.
        /// </summary>
        private readonly Qualeto.Types.Connections.IPropertyDefinition _propertyDefinition;

        /// <summary>
        /// Supplies the ids packed into the OAuth2 state and the Id the token is stored under. Only
        /// the four-argument constructor sets it, and GetOAuth2RequestUrl,
        /// GetOAuth2AuthorizeButtonValue and Authorize all read it.
        /// </summary>
        private readonly Qualeto.Settings.Interfaces.IConnectorConnection _connectorConnection;

        private readonly ICommand _authCommand;
        
        /// <summary>
        /// Receives EndTrimWindow once Authorize has a non-empty access token. It is set only by
        /// the four-argument constructor.
        /// </summary>
        private readonly ConnectionEditWindowViewModel _connectionEditWindowViewModel;

        /// <summary>
        /// Holds the code taken from the redirect in Authorize; the token request sends it back as
        /// the code field.
        /// </summary>
        private string _authCode;

        private bool _isExpanded;

        /// <summary>
        /// Raised by UpdateProperties for the Credential and Picklist types. Each Is* flag compares
        /// PropertyType with a different value, so at most one of them is true.
        /// </summary>
        private bool _isNetworkCredential, _isCombobox;

        private System.Net.NetworkCredential _networkCredential;

        private bool _isInteger;

        private int _intValue;

        private bool _isBoolean;

        private bool _boolValue;

        private bool _isString;

        private string _stringValue;

        private bool _isOAuth2Parameters;

        private bool _isDbConnectionString;

        private Qualeto.Types.Connections.ConnectionString _connectionStringValue;

        private Qualeto.Types.Connections.OAuth2Parameters _oAuth2Parameters;

        private string _name;

        private string _description;

        private Qualeto.Types.Connections.PropertyType _propertyType;

        private bool _isAuth;

        #endregion

        #region Properties

        public ICommand AuthCommand => _authCommand;

        #endregion

        #region Constructors

        public ConnectionPropertyViewModel() : base(null)
        {
            // Creates the command, but the definition stays null and UpdateProperties is skipped,
            // so PropertyType keeps its default value.
            _authCommand = new ActionCommand(Authorize);
        }

        public ConnectionPropertyViewModel(System.Windows.Window owner, Qualeto.Types.Connections.IPropertyDefinition propertyDefinition) : base(owner)
        {
            // The definition is assigned before UpdateProperties so that the flags match its type;
            // the connection and edit window stay null.
            _authCommand = new ActionCommand(Authorize);
            _propertyDefinition = propertyDefinition;
            UpdateProperties();
        }

        public ConnectionPropertyViewModel(System.Windows.Window owner, ConnectionEditWindowViewModel connectionEditWindowViewModel, Qualeto.Types.Connections.IPropertyDefinition propertyDefinition, Qualeto.Settings.Interfaces.IConnectorConnection connectorConnection) : base(owner)
        {
            // The definition must be in place before UpdateProperties; the connection and window
            // are kept for the OAuth2 flow.
            _authCommand = new ActionCommand(Authorize);
            _connectorConnection = connectorConnection;
            _propertyDefinition = propertyDefinition;
            _connectionEditWindowViewModel = connectionEditWindowViewModel;
            UpdateProperties();
        }

        #endregion
        #region Methods

        /// <summary>
        /// Returns an empty string when the definition is not OAuth2, and null when no
        /// OAuth2Parameters are set. Otherwise it returns the authorize URL with a state that
        /// carries the connection's ids.
        /// </summary>
        public string GetOAuth2RequestUrl()
        {
            if (!(_propertyDefinition is Qualeto.Types.Connections.IOAuth2PropertyDefinition oAuth2PropertyDefinition))
            {
                return string.Empty;
            }

            byte[] connectorDefinitionId = _connectorConnection.ConnectorId.ToByteArray();
            byte[] connectorConnectionId = _connectorConnection.ConnectionId.ToByteArray();
            byte[] connectionPropertyDefinitionId = oAuth2PropertyDefinition.Id.ToByteArray();
            Qualeto.Types.Connections.OAuth2Parameters oAuth2Parameters = OAuth2Parameters;
            byte[] connectionPropertyId = oAuth2PropertyDefinition.RefreshTokenPropertyId.ToByteArray();
            // A fixed id that fills the fifth slot of the state and is the same on every request.
            byte[] inputPropertyDefinitionId = System.Guid.Parse("A37FDA45-C119-47C2-BE25-A8795FAE9A2F").ToByteArray();
            // Each Guid gives 16 bytes, so each slot sits at a fixed position. Reordering these
            // Concat calls changes the layout of the state.
            var bytes = connectorConnectionId.Concat(connectorDefinitionId).Concat(connectionPropertyDefinitionId).Concat(connectionPropertyId).Concat(inputPropertyDefinitionId);
            // The definition id is appended again as a sixth slot. Six 16-byte ids make 96 bytes,
            // which encode to 128 base64 characters with no padding.
            string state = Convert.ToBase64String(bytes.Concat(_propertyDefinition.Id.ToByteArray()).ToArray());
            if (oAuth2Parameters == null)
            {
                return null;
            }
            // The redirect URI and the state are escaped for the query string.
            return oAuth2Parameters.AuthorizationEndpoint + "?response_type=code&client_id=" + oAuth2Parameters.ClientId + "&redirect_uri=" + HttpUtility.UrlEncode(oAuth2Parameters.RedirectUri) + "&state=" + HttpUtility.UrlEncode(state);

        }

        /// <summary>
        /// Returns Authorize for definitions that are not OAuth2. Otherwise it reads the
        /// OAuth2Parameters stored for this connection's Id under RefreshTokenPropertyId and uses
        /// their AccessToken.
        /// </summary>
        public string GetOAuth2AuthorizeButtonValue()
        {
            if (!(_propertyDefinition is Qualeto.Types.Connections.IOAuth2PropertyDefinition oAuth2PropertyDefinition))
            {
                return "Authorize";
            }
            var oAuth2Parameters = Qualeto.Settings.Sql.SqlConnectorConnections.GetConnectionProperty<Qualeto.Types.Connections.OAuth2Parameters>(_connectorConnection.Id, oAuth2PropertyDefinition.RefreshTokenPropertyId);
            var oAuth2ParametersValue = oAuth2Parameters?.GetValue(_connectorConnection.ConnectorId, oAuth2PropertyDefinition.RefreshTokenPropertyId)?.AccessToken;
            if (oAuth2ParametersValue == null)
            {
                // With nothing stored, the AUTHORIZED_NOT resource string decides. If it is
                // non-empty, the button shows Authorized.
                oAuth2ParametersValue = Resources.RESOURCE_MANAGER.GetCsString("AUTHORIZED_NOT");
            }
            // IsAuth is only raised here, never cleared, so a later read with no token leaves an
            // earlier true in place.
            if (!string.IsNullOrEmpty(oAuth2ParametersValue)) IsAuth = true;
            return string.IsNullOrEmpty(oAuth2ParametersValue) ? "Authorize" : "Authorized";
        }

        /// <summary>
        /// Accepts the server certificate only when the platform reports no SSL policy errors. A
        /// name mismatch, a missing certificate or a chain error makes the request fail.
        /// </summary>
        static bool ServerCertificateCustomValidationCallback(HttpRequestMessage arg1, X509Certificate2 arg2, X509Chain arg3, System.Net.Security.SslPolicyErrors arg4)
        {
            if (arg4 != System.Net.Security.SslPolicyErrors.None)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs the whole exchange on the calling thread with the wait cursor shown. Every failure,
        /// including an error status or a missing token, is logged in the catch and stores nothing,
        /// and finally always restores the cursor.
        /// </summary>
        private void Authorize(object obj)
        {
            var authenticationRequest = GetOAuth2RequestUrl();
            try
            {
                Mouse.OverrideCursor = Cursors.Wait;
                if (!(_propertyDefinition is Qualeto.Types.Connections.IOAuth2PropertyDefinition oAuth2PropertyDefinition))
                {
                    return;
                }
                AuthCode = HttpUtility.ParseQueryString(new Uri(ZallaLor.Client.UserControls.Helpers.CommonFunctions.GetAccessToken(Owner, authenticationRequest)).Query)["code"];
                // Form body for the token request. redirect_uri and client_id are the same values
                // used when the authorize URL was built.
                Dictionary<string, string> dict = new Dictionary<string, string>
                {
                    { "grant_type", "authorization_code" },
                    { "code", AuthCode },
                    { "redirect_uri", OAuth2Parameters.RedirectUri },
                    { "client_id", OAuth2Parameters.ClientId }
                };

                // The optional fields are added only when they are non-empty, so a blank secret,
                // resource or scope sends no key at all.
                if (!String.IsNullOrEmpty(OAuth2Parameters.ClientSecret))
                    dict.Add("client_secret", OAuth2Parameters.ClientSecret);

                if (!String.IsNullOrEmpty(OAuth2Parameters.Resource))
                    dict.Add("resource", OAuth2Parameters.Resource);

                if (!String.IsNullOrEmpty(OAuth2Parameters.Scope))
                    dict.Add("scope", OAuth2Parameters.Scope);

                // This handler, and so the certificate callback above, applies only to this
                // client.
                HttpClientHandler httpClientHandler = new HttpClientHandler();
                httpClientHandler.ServerCertificateCustomValidationCallback += ServerCertificateCustomValidationCallback;

                var client = new HttpClient(httpClientHandler);
                // GetResult blocks until the response arrives, which keeps the UI thread waiting
                // while the request runs.
                var response = client.PostAsync(OAuth2Parameters.TokenEndpoint, new FormUrlEncodedContent(dict)).GetAwaiter().GetResult();
                // A non-success status throws into the catch below, so it is only logged and the
                // window is not told anything.
                if (!response.IsSuccessStatusCode)
                {
                    throw new Exception($@"OAuth2Parameters.TokenEndpoint {OAuth2Parameters.TokenEndpoint} return error {response.StatusCode}");
                }

                // Newtonsoft turns the body into a JObject. access_token?.Value gives the raw
                // value of that field, and null when the field is absent, which the next check
                // rejects.
                dynamic parsedJson = JsonConvert.DeserializeObject(response.Content.ReadAsStringAsync().GetAwaiter().GetResult());
                dynamic accessToken = parsedJson.access_token?.Value;
                if (string.IsNullOrEmpty(accessToken))
                {
                    throw new Exception("access_token result response content is empty");
                }
                // The edit window is notified only after a usable token has been received.
                _connectionEditWindowViewModel.EndTrimWindow();

                var connectorDefinition = _connectorConnection;
                // The token is stored as a connection property of the connection, under the
                // definition's token property (RefreshTokenPropertyId). GetOAuth2AuthorizeButtonValue reads
                // it back from that same place.
                var accessTokenProperty = new Qualeto.Settings.Sql.SqlOAuth2ConnectionProperty(connectorDefinition, oAuth2PropertyDefinition.RefreshTokenPropertyId, new Qualeto.Types.Connections.OAuth2Parameters { AccessToken = accessToken }) { Type = Qualeto.Types.Connections.PropertyType.OAuth2TokenInfo };

                Qualeto.Settings.Sql.SqlConnectorConnections.SetConnectionProperty(accessTokenProperty);

                // Raising this makes the view read IsAuthText again, which runs
                // GetOAuth2AuthorizeButtonValue against the token just stored.
                OnPropertyChanged(nameof(IsAuthText));

                IsAuth = true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// With a null definition, PropertyType falls back to OAuth2, so IsOAuth2Parameters becomes
        /// true. A type not listed here leaves every editor flag false.
        /// </summary>
        private void UpdateProperties()
        {
            Name = _propertyDefinition?.Name;
            Description = _propertyDefinition?.Description;
            PropertyType = _propertyDefinition?.Type ?? Qualeto.Types.Connections.PropertyType.OAuth2;
            IsExpanded = true;
            IsNetworkCredential = PropertyType == Qualeto.Types.Connections.PropertyType.Credential;
            IsInteger = PropertyType == Qualeto.Types.Connections.PropertyType.Integer;
            IsBoolean = PropertyType == Qualeto.Types.Connections.PropertyType.Boolean;
            IsString = PropertyType == Qualeto.Types.Connections.PropertyType.String;
            IsDbConnectionString = PropertyType == Qualeto.Types.Connections.PropertyType.ConnectionString;
            IsOAuth2Parameters = PropertyType == Qualeto.Types.Connections.PropertyType.OAuth2;
            IsCombobox = PropertyType == Qualeto.Types.Connections.PropertyType.Picklist;
        }

        /// <summary>
        /// UpdateProperties always sets this to true.
        /// </summary>
        public bool IsExpanded { get => _isExpanded; set => this.SetNotifyingProperty(() => IsExpanded, ref _isExpanded, value); }
        public bool IsNetworkCredential { get => _isNetworkCredential; set => this.SetNotifyingProperty(() => IsNetworkCredential, ref _isNetworkCredential, value); }

        public bool IsCombobox { get => _isCombobox; set => this.SetNotifyingProperty(() => IsCombobox, ref _isCombobox, value); }

        public System.Net.NetworkCredential NetworkCredential { get => _networkCredential; set => this.SetNotifyingProperty<System.Net.NetworkCredential>(() => NetworkCredential, ref _networkCredential, value); }

        public bool IsInteger { get => _isInteger; set => this.SetNotifyingProperty<bool>(() => IsInteger, ref _isInteger, value); }

        public int IntValue { get => _intValue; set => this.SetNotifyingProperty<int>(() => IntValue, ref _intValue, value); }

        public bool IsBoolean { get => _isBoolean; set => this.SetNotifyingProperty<bool>(() => IsBoolean, ref _isBoolean, value); }

        public bool BoolValue { get => _boolValue; set => this.SetNotifyingProperty<bool>(() => BoolValue, ref _boolValue, value); }

        public bool IsString { get => _isString; set => this.SetNotifyingProperty<bool>(() => IsString, ref _isString, value); }

        public string StringValue { get => _stringValue; set => this.SetNotifyingProperty<string>(() => StringValue, ref _stringValue, value); }

        public bool IsOAuth2Parameters { get => _isOAuth2Parameters; set => this.SetNotifyingProperty<bool>(() => IsOAuth2Parameters, ref _isOAuth2Parameters, value); }

        public bool IsDbConnectionString { get => _isDbConnectionString; set => this.SetNotifyingProperty<bool>(() => IsDbConnectionString, ref _isDbConnectionString, value); }

        public Qualeto.Types.Connections.ConnectionString ConnectionStringValue
        {
            get => _connectionStringValue;
            set
            {
                // Both ConnectionString and Odbc read through this object, so both are raised
                // after it changes.
                this.SetNotifyingProperty<Qualeto.Types.Connections.ConnectionString>(() => ConnectionStringValue, ref _connectionStringValue, value);

                OnPropertyChanged(nameof(ConnectionString));
                OnPropertyChanged(nameof(Odbc));
            }
        }

        /// <summary>
        /// Each grant type is offered only when its flag is set in the definition's
        /// AllowedGrantTypes. Every one is false for definitions that are not OAuth2.
        /// </summary>
        public bool IsNoneGrantTypeVisible => 
            _propertyDefinition is Qualeto.Types.Connections.IOAuth2PropertyDefinition oAuth2PropertyDefinition ? oAuth2PropertyDefinition.AllowedGrantTypes.HasFlag(Qualeto.Types.Connections.AllowedGrantTypes.None) : false;

        public bool IsAuthorizationCodeGrantTypeVisible =>
            _propertyDefinition is Qualeto.Types.Connections.IOAuth2PropertyDefinition oAuth2PropertyDefinition ? oAuth2PropertyDefinition.AllowedGrantTypes.HasFlag(Qualeto.Types.Connections.AllowedGrantTypes.AuthorizationCode) : false;

        public bool IsClientCredentialsGrantTypeVisible =>
            _propertyDefinition is Qualeto.Types.Connections.IOAuth2PropertyDefinition oAuth2PropertyDefinition ? oAuth2PropertyDefinition.AllowedGrantTypes.HasFlag(Qualeto.Types.Connections.AllowedGrantTypes.ClientCredentials) : false;

        public string RedirectUri
        {
            // Reads through to the OAuth2Parameters object; nothing is stored on the view model
            // itself.
            get => OAuth2Parameters?.RedirectUri;
            set
            {
                // Writes are dropped while no parameters are set.
                if (OAuth2Parameters == null) return;
                // A null or empty value is replaced with the application's OAuth2RedirectUri
                // setting.
                if (string.IsNullOrEmpty(value)) value = ApplicationSettingValues.OAuth2RedirectUri;
                OAuth2Parameters.RedirectUri = value;
                OnPropertyChanged(nameof(RedirectUriCaption));
            }
        }

        public Qualeto.Types.Connections.OAuth2Parameters OAuth2Parameters
        {
            get => _oAuth2Parameters;
            set
            {
                // The grant type checks below change the object that was passed in, not a copy
                // made here.
                this.SetNotifyingProperty(() => OAuth2Parameters, ref _oAuth2Parameters, value);

                if (value != null)
                {
                    // The three checks run in order, each on the result of the one before. If only
                    // ClientCredentials is allowed, None becomes AuthorizationCode and then
                    // ClientCredentials. If nothing is allowed, the chain goes all the way round
                    // and the object ends back at None.
                    if (value.GrantType == Qualeto.Types.Connections.GrantType.None && !IsNoneGrantTypeVisible)
                    {
                        value.GrantType = Qualeto.Types.Connections.GrantType.AuthorizationCode;
                    }

                    if (value.GrantType == Qualeto.Types.Connections.GrantType.AuthorizationCode && !IsAuthorizationCodeGrantTypeVisible)
                    {
                        value.GrantType = Qualeto.Types.Connections.GrantType.ClientCredentials;
                    }

                    if (value.GrantType == Qualeto.Types.Connections.GrantType.ClientCredentials && !IsClientCredentialsGrantTypeVisible)
                    {
                        value.GrantType = Qualeto.Types.Connections.GrantType.None;
                    }

                    // Going through the RedirectUri setter fills in the default redirect when the
                    // stored one is empty.
                    RedirectUri = value.RedirectUri;
                }

                // The grant type may have changed above, so all three radio-button bindings are
                // refreshed.
                OnPropertyChanged(nameof(IsAuthorizationCodeGrantType));
                OnPropertyChanged(nameof(IsClientCredentialsGrantType));
                OnPropertyChanged(nameof(IsNoneGrantType));
            }
        }

        /// <summary>
        /// The setter acts only on true. A radio group unchecking the old button sends false, and
        /// that leaves the grant type alone.
        /// </summary>
        public bool IsAuthorizationCodeGrantType
        {
            get => OAuth2Parameters != null ? OAuth2Parameters.GrantType == Qualeto.Types.Connections.GrantType.AuthorizationCode : false;
            set { if (value) { SetGrantType(Qualeto.Types.Connections.GrantType.AuthorizationCode); } }
        }

        public bool IsClientCredentialsGrantType
        {
            get => OAuth2Parameters != null ? OAuth2Parameters.GrantType == Qualeto.Types.Connections.GrantType.ClientCredentials : false;
            set { if (value) { SetGrantType(Qualeto.Types.Connections.GrantType.ClientCredentials); } }
        }

        public bool IsNoneGrantType
        {
            get => OAuth2Parameters != null ? OAuth2Parameters.GrantType == Qualeto.Types.Connections.GrantType.None : false;
            set { if (value) { SetGrantType(Qualeto.Types.Connections.GrantType.None); } }
        }

        public string ConnectionString
        {
            // Yields null when no ConnectionString object is set.
            get => ConnectionStringValue?.Value;
            set
            {
                // Writes into the existing ConnectionStringValue object, and Odbc is raised
                // because the same object backs it.
                ConnectionStringValue.Value = value;

                OnPropertyChanged(nameof(Odbc));
            }
        }

        public bool Odbc
        {
            // False when no connection string object is set. The setter writes the flag into that
            // object without raising any change.
            get => ConnectionStringValue != null ? ConnectionStringValue.IsOdbc : false;
            set => ConnectionStringValue.IsOdbc = value;
        }

        /// <summary>
        /// The definition the property is edited for; the edit window saves the row by it.
        /// </summary>
        public Qualeto.Types.Connections.IPropertyDefinition PropertyDefintion => _propertyDefinition;

        /// <summary>
        /// Filled from the definition by UpdateProperties.
        /// </summary>
        public string Name { get => _name; set => this.SetNotifyingProperty<string>(() => Name, ref _name, value); }

        public string Description { get => _description; set => this.SetNotifyingProperty<string>(() => Description, ref _description, value); }

        public Qualeto.Types.Connections.PropertyType PropertyType { get => _propertyType; set => this.SetNotifyingProperty<Qualeto.Types.Connections.PropertyType>(() => PropertyType, ref _propertyType, value); }

        /// <summary>
        /// Does nothing when no parameters are set. Otherwise it updates the grant type in place
        /// and refreshes the captions that bind to it.
        /// </summary>
        private void SetGrantType(Qualeto.Types.Connections.GrantType grantType)
        {
            if (OAuth2Parameters == null) return;

            OAuth2Parameters.GrantType = grantType;
            OnPropertyChanged(nameof(GrantTypeCaption));
            OnPropertyChanged(nameof(RedirectUriCaption));
            OnPropertyChanged(nameof(UserNameCaption));
        }

        /// <summary>
        /// Captions are looked up on every read from the resources, by key.
        /// </summary>
        public string GrantTypeCaption => Resources.RESOURCE_MANAGER.GetCsString("GRANT_TYPE");
        /// <summary>
        /// Each of these captions is read from its resource key on every read, like
        /// GrantTypeCaption.
        /// </summary>
        public string GrantTypeNoneCaption => Resources.RESOURCE_MANAGER.GetCsString("NONE");
        public string GrantTypeClientCredentialsCaption => Resources.RESOURCE_MANAGER.GetCsString("CLIENT_CREDENTIALS");
        public string GrantTypeAuthorizationCodeCaption => Resources.RESOURCE_MANAGER.GetCsString("AUTHORIZATION_CODE");
        public string AuthorizationEndpointCaption => Resources.RESOURCE_MANAGER.GetCsString("AUTHORIZATION_ENDPOINT");
        public string TokenEndpointCaption => Resources.RESOURCE_MANAGER.GetCsString("TOKEN_ENDPOINT");
        public string ClientIdCaption => Resources.RESOURCE_MANAGER.GetCsString("CLIENT_ID");
        public string ClientSecretCaption => Resources.RESOURCE_MANAGER.GetCsString("CLIENT_SECRET");
        public string ResourceCaption => Resources.RESOURCE_MANAGER.GetCsString("RESOURCE");
        public string ScopeCaption => Resources.RESOURCE_MANAGER.GetCsString("SCOPE");
        public string RedirectUriCaption => Resources.RESOURCE_MANAGER.GetCsString("REDIRECT_URI");
        public string DomainCaption => Resources.RESOURCE_MANAGER.GetCsString("DOMAIN");
        public string UserNameCaption => Resources.RESOURCE_MANAGER.GetCsString("USER_NAME");
        public string PasswordCaption => Resources.RESOURCE_MANAGER.GetCsString("PASSWORD");

        /// <summary>
        /// Each set raises AuthCaption, whether or not the value changed.
        /// </summary>
        public bool IsAuth
        {
            get => _isAuth;
            set
            {
                _isAuth = value;
                OnPropertyChanged(nameof(AuthCaption));
            }
        }
        public string AuthCaption => Resources.RESOURCE_MANAGER.GetCsString("AUTHORIZE");

        /// <summary>
        /// Every read queries the stored token through GetOAuth2AuthorizeButtonValue. The setter
        /// ignores its value and only raises the change, which makes the view read it again.
        /// </summary>
        public string IsAuthText
        {
            get => GetOAuth2AuthorizeButtonValue();
            set { OnPropertyChanged(nameof(IsAuthText)); }
        }

        #endregion

        /// <summary>
        /// A plain field wrapper that raises no change notification, so the view does not see
        /// updates to it.
        /// </summary>
        public string AuthCode { get => _authCode; set => _authCode = value; }

        /// <summary>
        /// Logger instance.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
