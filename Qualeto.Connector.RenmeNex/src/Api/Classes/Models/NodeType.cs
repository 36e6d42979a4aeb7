namespace Qualeto.Connector.RenmeNex.Api.Classes.Models
{
    /// <summary>
    /// The kind of a repository node; the lower-cased name is the CMIS type (cmis:folder, cmis:document).
    /// </summary>
    public enum NodeType
    {
        Folder,
        Document
    }
}
