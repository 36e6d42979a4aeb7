namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when composition busy state changed.
    /// </summary>
    public class CompositionBusyStateChangedEvent
    {
        #region Members

        /// <summary>
        /// Set once in the constructor, so a published instance cannot change state while several
        /// subscribers read it.
        /// </summary>
        private readonly bool isBusy;

        #endregion

        #region Properties

        /// <summary>
        /// True while the composition is busy, false once it is idle again.
        /// </summary>
        public bool IsBusy => isBusy;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="isBusy"></param>
        public CompositionBusyStateChangedEvent(bool isBusy)
        {
            this.isBusy = isBusy;
        }

        #endregion
    }
}
