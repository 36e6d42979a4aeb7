namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// When the status of the UI changed.
    /// </summary>
    public class UiStatusEvent
    {
        private readonly bool modified;

        /// <summary>
        /// Determines whether the settings (e.g. color settings) have been modified
        /// or not.
        /// </summary>
        public bool Modified => modified;

        /// <summary>
        /// True when the settings were changed and not yet saved.
        /// </summary>
        public UiStatusEvent(bool modified)
        {
            this.modified = modified;
        }
    }
}
