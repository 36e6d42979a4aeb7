namespace ZallaLor.Client.UserControls.Events
{
    public class ToolbarButtonEvent
    {
        #region Members


        /// <summary>
        /// Identifies which toolbar button raised the event. Scan and ScanAbort are separate values
        /// from Abort.
        /// </summary>
        public enum Button
        {
            /// <summary>
            /// The Open button was pressed.
            /// </summary>
            Open,
            /// <summary>
            /// The Scan button was pressed.
            /// </summary>
            Scan,
            /// <summary>
            /// The ScanAbort button was pressed.
            /// </summary>
            ScanAbort,
            /// <summary>
            /// The Abort button was pressed.
            /// </summary>
            Abort,
            /// <summary>
            /// The Clear button was pressed.
            /// </summary>
            Clear,
            /// <summary>
            /// The SwitchProfile button was pressed.
            /// </summary>
            SwitchProfile,
            /// <summary>
            /// The Camera button was pressed.
            /// </summary>
            Camera,
            /// <summary>
            /// The answers of the questions are to be cleared.
            /// </summary>
            ClearAnswers
        }
        /// <summary>
        /// The originating control travels with the message, so handlers can tell which toolbar the
        /// press came from.
        /// </summary>
        private readonly object sender;
        private readonly Button button;
        private readonly object commandParameter;

        public object Sender => sender;
        public Button PressedButton => button;
        public object CommandParameter => commandParameter;
        #endregion

        #region Constructor

        /// <summary>
        /// commandParameter is passed through unchanged and may be null.
        /// </summary>
        public ToolbarButtonEvent(object sender, Button pressedButton, object commandParameter)
        {
            this.sender = sender;
            button = pressedButton;

            this.commandParameter = commandParameter;
        }

        #endregion
    }
}
