namespace ZallaLor.Client.UserControls.ViewModels.Connectors.Connections
{
    /// <summary>
    /// Application-wide values of the connection editor: the redirect address an OAuth2 property takes when it
    /// sets none (the local address the connectors' OAuth2 definitions name; the sign-in window reads the code
    /// from the address it is sent back to).
    /// </summary>
    internal static class ApplicationSettingValues
    {
        public const string OAuth2RedirectUri = "http://localhost:29159";
    }
}
