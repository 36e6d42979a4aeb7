// Stand-in for the Office core ribbon interfaces (office.dll, not served). Office asks an add-in for its
// IRibbonExtensibility, reads its ribbon XML and calls back with IRibbonUI (onLoad) and IRibbonControl (actions).
// Here the host program implements IRibbonUI and IRibbonControl and the add-in implements IRibbonExtensibility.
namespace Microsoft.Office.Core
{
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public interface IRibbonUI
    {
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }
}
