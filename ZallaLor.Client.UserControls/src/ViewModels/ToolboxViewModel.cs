using Caliburn.Micro;

namespace ZallaLor.Client.UserControls.ViewModels
{
    /// <summary>
    /// The tool panel the main view shows for its active tool (selection, mask, highlight, annotation, signing);
    /// the view binds none of its members yet.
    /// </summary>
    public class ToolboxViewModel : PropertyChangedBase
    {
    }
}
