namespace ZallaLor.Ui.Common.Types
{
    /// <summary>
    /// Describes the life of a long task; the last three values end it.
    /// </summary>
    public enum ProgressState
    {
        NotStarted,
        Busy,
        Done,
        Cancelled,
        Error
    }
}
