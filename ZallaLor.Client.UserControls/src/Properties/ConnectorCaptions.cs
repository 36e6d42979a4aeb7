namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Captions of the Output settings page, read by name from Properties/Resources.resx like <see cref="Language"/>.
    /// </summary>
    public static class TelerikResources
    {
        public static string ServerUserName => Language.Get();
        public static string ServerPassword => Language.Get();
        public static string ServerPort => Language.Get();
        public static string UseSSL => Language.Get();
        public static string Elevate => Language.Get();
        public static string TooltipElevate => Language.Get();
        public static string TooltipLogout => Language.Get();
    }

    /// <summary>
    /// Captions of the connector settings, read like <see cref="Language"/>.
    /// </summary>
    public static class LocalizableCaptions
    {
        public static string ConnectorSettings => Language.Get();
        public static string AvailableConnectors => Language.Get();
        public static string ConnectorsToExecute => Language.Get();
    }
}

namespace ZallaLor.Client.UserControls
{
    /// <summary>
    /// Captions and warnings of a connector step, read like <see cref="Language"/>.
    /// </summary>
    public static class Resource
    {
        public static string WarnMessageTitle => Language.Get();
        public static string WarningConfigureSettings => Language.Get();
        public static string WarningConfigureException => Language.Get();
        public static string Configuration_PersonalCode => Language.Get();
        public static string SETTINGS => Language.Get();
        public static string CONFIGURE => Language.Get();
        public static string ContinueOnError => Language.Get();
        public static string ContinueOnErrorTooltip => Language.Get();
    }
}

namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
    /// <summary>
    /// The connection screens' texts, read by their resource names from Properties/Resources.resx.
    /// </summary>
    internal static class Resources
    {
        public static System.Resources.ResourceManager RESOURCE_MANAGER => Properties.Resources.ResourceManager;

        public static string GetCsString(this System.Resources.ResourceManager manager, string name)
        {
            return manager.GetString(name, Properties.Resources.Culture);
        }
    }
}
