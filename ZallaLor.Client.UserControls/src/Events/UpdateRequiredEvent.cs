namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when an update is required.
    /// </summary>
    public class UpdateRequiredEvent
    {
        /// <summary>
        /// Carries no data; the type alone is the signal.
        /// </summary>
        public UpdateRequiredEvent()
        {
        }
    }
}
