namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised if an edit function is triggered.
    /// </summary>
    public class EditCompositionEvent
    {
        /// <summary>
        /// The function name is a plain string; handlers compare it against their own names, so a
        /// spelling mismatch is silently ignored.
        /// </summary>
        public EditCompositionEvent(string functionName)
        {
            FunctionName = functionName;
        }

        public string FunctionName { get; set; }
    }
}
