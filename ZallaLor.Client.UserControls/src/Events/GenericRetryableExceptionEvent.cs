namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Reports an error that may go away when the action is retried, with the status bar index it concerns.
    /// </summary>
    public class GenericRetryableExceptionEvent
    {
        public int Index { get; }
        public System.Exception Exception { get; }

        public GenericRetryableExceptionEvent(int index, System.Exception exception)
        {
            Index = index;
            Exception = exception;
        }
    }
}
