namespace Qualeto.Connector.RenmeNex.Api.Interfaces
{
    /// <summary>
    /// What an upload does to a document that already exists; Overwrite is the default.
    /// </summary>
    public enum FileAction
    {
        Overwrite = 0,
        Append,
        Prepend,
        Abort
    }
}
