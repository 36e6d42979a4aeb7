namespace Qualeto.Connector.RenmeNex.Api.Interfaces
{
    /// <summary>
    /// Where the destination folder path starts: the user's home folder (Home, the settings' fallback, is the
    /// same folder as User) or the shared root.
    /// </summary>
    public enum FolderSource
    {
        Home,
        User = Home,
        Shared
    }
}
