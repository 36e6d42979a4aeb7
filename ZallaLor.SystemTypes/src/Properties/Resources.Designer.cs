namespace ZallaLor.SystemTypes.Properties {
    using System;

    /// <summary>
    /// Strongly-typed resources: the settings file names that the client's settings persistence reads
    /// (the same names as ZallaLor.Client.Common.Constants' *SettingsFileName).
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("ZallaLor.SystemTypes.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Looks up the settings file Output.config.
        /// </summary>
        public static string OutputSettingsPath {
            get {
                return ResourceManager.GetString("OutputSettingsPath", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up the settings file Input.config.
        /// </summary>
        public static string InputSettingsPath {
            get {
                return ResourceManager.GetString("InputSettingsPath", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up the settings file Info.config.
        /// </summary>
        public static string InfoSettingsPath {
            get {
                return ResourceManager.GetString("InfoSettingsPath", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up the settings file ConcurrentSession.config.
        /// </summary>
        public static string ConcurrentSessionSettingsPath {
            get {
                return ResourceManager.GetString("ConcurrentSessionSettingsPath", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up the settings file ExpressionStore.xml.
        /// </summary>
        public static string ExpressionStorePath {
            get {
                return ResourceManager.GetString("ExpressionStorePath", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up the settings file Templates.config.
        /// </summary>
        public static string QualetoTemplatesSettingsPath {
            get {
                return ResourceManager.GetString("QualetoTemplatesSettingsPath", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up the settings file Profiles.config.
        /// </summary>
        public static string ProfilesSettingsPath {
            get {
                return ResourceManager.GetString("ProfilesSettingsPath", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up the settings file Session.config.
        /// </summary>
        public static string UserSessionSettingsPath {
            get {
                return ResourceManager.GetString("UserSessionSettingsPath", resourceCulture);
            }
        }
    }
}
