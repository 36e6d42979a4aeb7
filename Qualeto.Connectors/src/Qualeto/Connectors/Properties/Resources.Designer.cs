namespace Qualeto.Connectors.Properties {
    /// <summary>
    ///   Класс ресурса со страновой/региональной принадлежностью и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    internal sealed class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, использованного этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Qualeto.Connectors.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        internal static string ConnectionIdIsInvalid {
            get {
                return ResourceManager.GetString("ConnectionIdIsInvalid", resourceCulture);
            }
        }
        
        internal static string ConnectorError {
            get {
                return ResourceManager.GetString("ConnectorError", resourceCulture);
            }
        }
        
        internal static string ErrorGettingFolders {
            get {
                return ResourceManager.GetString("ErrorGettingFolders", resourceCulture);
            }
        }
        
        internal static string ErrorGettingTypes {
            get {
                return ResourceManager.GetString("ErrorGettingTypes", resourceCulture);
            }
        }
        
        internal static string IsNotAPrivateProperty {
            get {
                return ResourceManager.GetString("IsNotAPrivateProperty", resourceCulture);
            }
        }
        
        internal static string MissingConnectorGuid {
            get {
                return ResourceManager.GetString("MissingConnectorGuid", resourceCulture);
            }
        }
        
        internal static string OAUTH2_ACCESS_TOKEN_NOT_FOUND {
            get {
                return ResourceManager.GetString("OAUTH2_ACCESS_TOKEN_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string OAUTH2_DISABLED {
            get {
                return ResourceManager.GetString("OAUTH2_DISABLED", resourceCulture);
            }
        }
        
        internal static string OAUTH2_REFRESH_TOKEN_NOT_FOUND {
            get {
                return ResourceManager.GetString("OAUTH2_REFRESH_TOKEN_NOT_FOUND", resourceCulture);
            }
        }
        
        internal static string OAUTH2_TOKEN_ENDPOINT_ERROR {
            get {
                return ResourceManager.GetString("OAUTH2_TOKEN_ENDPOINT_ERROR", resourceCulture);
            }
        }
        
        internal static string UploadCanceled {
            get {
                return ResourceManager.GetString("UploadCanceled", resourceCulture);
            }
        }
    }
}
