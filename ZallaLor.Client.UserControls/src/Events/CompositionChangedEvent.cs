namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised by the main workspace once pages were added to or replaced in the composition.
    /// </summary>
    public class CompositionChangedEvent
    {
    }
}
