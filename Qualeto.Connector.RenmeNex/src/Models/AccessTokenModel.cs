/*
 * Holds a token response read from JSON, with each property bound to its wire key through a
 * JsonProperty attribute. The model stores values only and does nothing to check or refresh them.
 */
using Newtonsoft.Json;

namespace Qualeto.Connector.RenmeNex.Models
{
    public class AccessTokenModel
    {
        /// <summary>
        /// Every setter stores its value unchanged, so a key missing from the JSON leaves a string
        /// null.
        /// </summary>
        private string access_token;

        /// <summary>
        /// The attribute is what binds the underscored key, because the property name alone would
        /// not match a key with underscores.
        /// </summary>
        [JsonProperty("access_token")]
        public string AccessToken
        {
            get
            {
                return access_token;
            }
            set
            {
                access_token = value;
            }
        }

        /// <summary>
        /// Kept as an int, so a missing key reads as 0.
        /// </summary>
        private int expires_in;

        [JsonProperty("expires_in")]
        public int ExpiresIn
        {
            get
            {
                return expires_in;
            }
            set
            {
                expires_in = value;
            }
        }

        /// <summary>
        /// Read separately from ExpiresIn, and likewise 0 when the key is missing.
        /// </summary>
        private int refresh_expires_in;

        [JsonProperty("refresh_expires_in")]
        public int RefreshExpiresIn
        {
            get
            {
                return refresh_expires_in;
            }
            set
            {
                refresh_expires_in = value;
            }
        }

        private string token_type;

        [JsonProperty("token_type")]
        public string TokenType
        {
            get
            {
                return token_type;
            }
            set
            {
                token_type = value;
            }
        }

        private int not_before_policy;

        /// <summary>
        /// This key uses hyphens, unlike the others, and a C# name cannot contain them, so the
        /// attribute is the only way to bind it.
        /// </summary>
        [JsonProperty("not-before-policy")]
        public int NotBeforePolicy
        {
            get
            {
                return not_before_policy;
            }
            set
            {
                not_before_policy = value;
            }
        }

        private string session_state;

        [JsonProperty("session_state")]
        public string SessionState
        {
            get
            {
                return session_state;
            }
            set
            {
                session_state = value;
            }
        }

        private string scope;

        [JsonProperty("scope")]
        public string Scope
        {
            get
            {
                return scope;
            }
            set
            {
                scope = value;
            }
        }

        /// <summary>
        /// Stays null when the response has no such key.
        /// </summary>
        private string id_token;

        [JsonProperty("id_token")]
        public string IdToken
        {
            get
            {
                return id_token;
            }
            set
            {
                id_token = value;
            }
        }
    }
}
