namespace Qualeto.Settings.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal sealed class Resources {
        
        internal Resources() {
        }
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Qualeto.Settings.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static string ConnectorConnectionIdIsEmptyValidationErrorMessage {
            get {
                return ResourceManager.GetString("ConnectorConnectionIdIsEmptyValidationErrorMessage", resourceCulture);
            }
        }
        
        internal static string ConnectorConnectionIsNullValidationErrorMessage {
            get {
                return ResourceManager.GetString("ConnectorConnectionIsNullValidationErrorMessage", resourceCulture);
            }
        }
        
        internal static string ConnectorConnectionsIsNullValidationErrorMessage {
            get {
                return ResourceManager.GetString("ConnectorConnectionsIsNullValidationErrorMessage", resourceCulture);
            }
        }
        
        internal static string PropertyDescriptionDefinitionIdIsEmptyValidationMessage {
            get {
                return ResourceManager.GetString("PropertyDescriptionDefinitionIdIsEmptyValidationMessage", resourceCulture);
            }
        }
        
        internal static string PropertyDescriptionHandleIsNullValidationErrorMessage {
            get {
                return ResourceManager.GetString("PropertyDescriptionHandleIsNullValidationErrorMessage", resourceCulture);
            }
        }
    }
}
