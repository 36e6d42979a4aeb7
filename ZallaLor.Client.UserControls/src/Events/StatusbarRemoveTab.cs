namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised to remove a tab within the statusbar from outside.
    /// </summary>
    public class StatusbarRemoveTab
    {
        private readonly int index;

        public int Index => index;

        /// <summary>
        /// Index selects which status bar tab to remove.
        /// </summary>
        public StatusbarRemoveTab(int index)
        {
            this.index = index;
        }
    }
}
