namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when the scan state changed.
    /// </summary>
    public class ScanStateChangedEvent
    {
        /// <summary>
        /// Represents the current scanner state.
        /// </summary>
        /// 
        public enum ScanState
        {
            /// <summary>
            /// Stopped.
            /// </summary>
            Stopped,

            /// <summary>
            /// Scanning.
            /// </summary>
            Scanning,

            /// <summary>
            /// Configuring.
            /// </summary>
            Configuring
        }

        private readonly ScanState scanState;

        /// <summary>
        /// Current scan state.
        /// </summary>
        public ScanState State => scanState;

        /// <summary>
        /// The state is fixed when the message is created.
        /// </summary>
        public ScanStateChangedEvent(ScanState scanState)
        {
            this.scanState = scanState;
        }
    }
}
