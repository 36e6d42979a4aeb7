#region Module Imports

using System;

using Qualeto.Connector.Properties;
using Qualeto.Types;
using Qualeto.Types.Connections;

#endregion // Module Imports

namespace Qualeto.Connector.Connections
{
    /// <summary>
    /// Defines an OAuth2 property for the connector.
    /// </summary>
    public class OAuth2PropertyDefinition : PropertyDefinition, IOAuth2PropertyDefinition
    {
        #region Variables

        private readonly AllowedGrantTypes allowedGrantTypes;
        private readonly string authorizationUrlSuffix;
        private readonly Guid credentialPropertyId;
        private Func<OAuth2Parameters, IValidationErrors> customValidator;
        private readonly OAuth2Parameters defaultValue;
        private readonly Guid refreshTokenPropertyId;

        #endregion // Variables

        #region Constructors

        /// <summary>
        /// Creates an instance of the type.
        /// </summary>
        /// <param name="id">The identifier of the property (the GUID string).</param>
        /// <param name="name">The man-readable name of the property.</param>
        /// <param name="displayName">The man-readable name of the property to be used in the user interface.</param>
        /// <param name="description">The man-readable description of the property to be used in the user interface.</param>
        /// <param name="allowedGrantTypes">The allowed grant types.</param>
        /// <param name="authorizationUrlSuffix">The authorization URL suffix used to provide the authorization code grant. 
        /// For instance: <example>https://accounts.google.com/o/oauth2/v2/auth?redirect_uri=http://localhost:29159&amp;prompt=consent&amp;response_type=code&amp;client_id=YOUR_CLIENT_ID.apps.googleusercontent.com&amp;scope=email%252Fspreadsheets&amp;access_type=offline&amp;service=lso&amp;o2v=2&amp;flowName=GeneralOAuthFlow</example></param>
        /// <param name="defaultValue">The default value of the property.</param>
        public OAuth2PropertyDefinition(Guid id, string name, string displayName, string description, AllowedGrantTypes allowedGrantTypes = AllowedGrantTypes.Any, string authorizationUrlSuffix = null, OAuth2Parameters defaultValue = null)
            : base(id, name, displayName, description, PropertyType.OAuth2, PropertyScope.Secret, true)
        {
            this.allowedGrantTypes = allowedGrantTypes;
            this.authorizationUrlSuffix = authorizationUrlSuffix;
            this.credentialPropertyId = GetPropertyId(OAuth2PropertyDefinition.BaseCredentialPropertyId, id);
            this.defaultValue = defaultValue;
            this.refreshTokenPropertyId = GetPropertyId(OAuth2PropertyDefinition.BaseRefreshTokenPropertyId, id);
        }

        #endregion // Constructors

        #region Static properties

        private static readonly Guid BaseCredentialPropertyId = Guid.Parse("1E2DFF7F-321F-48F4-8FAF-8CE6998B2F44");

        private static readonly Guid BaseRefreshTokenPropertyId = Guid.Parse("fb784c40-b181-44bd-9ef2-ae575103461a");

        #endregion // Static properties

        #region Static methods

        private static Guid GetPropertyId(Guid basePropertyId, Guid propertyId)
        {
            byte[] arrayId1 = basePropertyId.ToByteArray();
            byte[] arrayId2 = propertyId.ToByteArray();

            for (int i = 0; i < arrayId1.Length; i++)
            {
                arrayId2[i] ^= arrayId1[i];
            }

            return new Guid(arrayId2);
        }

        #endregion // Static methods

        #region IOAuth2PropertyDefinition Members

        /// <summary>
        /// Gets the allowed grant types.
        /// </summary>
        public AllowedGrantTypes AllowedGrantTypes
        {
            get
            {
                return this.allowedGrantTypes;
            }
        }

        /// <summary>
        /// Gets the authorization URL suffix used to provide the authorization code grant.
        /// For instance: <example>https://accounts.google.com/o/oauth2/v2/auth?redirect_uri=http://localhost:29159&amp;prompt=consent&amp;response_type=code&amp;client_id=YOUR_CLIENT_ID.apps.googleusercontent.com&amp;scope=email%252Fspreadsheets&amp;access_type=offline&amp;service=lso&amp;o2v=2&amp;flowName=GeneralOAuthFlow</example>
        /// </summary>
        public string AuthorizationUrlSuffix
        {
            get
            {
                return this.authorizationUrlSuffix;
            }
        }

        /// <summary>
        /// Gets the identifier of the credential property.
        /// </summary>
        public Guid CredentialPropertyId
        {
            get
            {
                return this.credentialPropertyId;
            }
        }

        /// <summary>
        /// Gets or sets a custom validator.
        /// </summary>
        /// <value>Checks that the property value satisfies some conditions or not.</value>
        public Func<OAuth2Parameters, IValidationErrors> CustomValidator
        {
            get
            {
                return this.customValidator;
            }
            set
            {
                this.customValidator = value;
            }
        }

        /// <summary>
        /// Gets the default value of the property.
        /// </summary>
        public OAuth2Parameters DefaultValue
        {
            get
            {
                return this.defaultValue;
            }
        }

        /// <summary>
        /// Gets the identifier of the property that represents the refresh token.
        /// </summary>
        public Guid RefreshTokenPropertyId
        {
            get
            {
                return this.refreshTokenPropertyId;
            }
        }

        /// <summary>
        /// Validates the specified value.
        /// </summary>
        /// <param name="value">The value to validate.</param>
        /// <returns>The validation results.</returns>
        public IValidationErrors Validate(OAuth2Parameters value)
        {
            this.ValidationErrors.Clear();

            switch (value?.GrantType)
            {
                case GrantType.Password:
                    if (value.UserName.IsBlank())
                    {
                        this.ValidationErrors.Add(this.Id + "." + nameof(value.UserName), Resources.RequiredValue);
                    }

                    if (value.Password.IsBlank())
                    {
                        this.ValidationErrors.Add(this.Id + "." + nameof(value.Password), Resources.RequiredValue);
                    }

                    break;
                case GrantType.ClientCredentials:
                    if (value.ClientId.IsBlank())
                    {
                        this.ValidationErrors.Add(this.Id + "." + nameof(value.ClientId),
                            Resources.RequiredValue);
                    }

                    break;
                default:
                    return this.ValidationErrors;
            }

            if (value.AccessToken.IsBlank())
            {
                this.ValidationErrors.Add(this.Id + "." + nameof(value.AccessToken), Resources.RequiredValue);
            }

            if (value.AccessTokenSecret.IsBlank())
            {
                this.ValidationErrors.Add(this.Id + "." + nameof(value.AccessTokenSecret), Resources.RequiredValue);
            }

            this.AddValidationErrors(this.customValidator?.Invoke(value));

            return this.ValidationErrors;
        }

        #endregion // IOAuth2PropertyDefinition Members
    }
}
