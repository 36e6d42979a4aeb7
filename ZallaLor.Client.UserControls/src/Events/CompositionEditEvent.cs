namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised by the main view's composition edit command, carrying the command parameter (the edit to make) as text.
    /// </summary>
    public class CompositionEditEvent
    {
        public string Edit { get; }

        public CompositionEditEvent(string edit)
        {
            Edit = edit;
        }
    }
}
