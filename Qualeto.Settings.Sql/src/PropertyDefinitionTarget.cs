namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// What a property definition describes: the connection itself, or the user's description of it.
    /// </summary>
    public enum PropertyDefinitionTarget
    {
        Connection,
        Description
    }
}
