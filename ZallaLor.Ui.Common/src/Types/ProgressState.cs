namespace ZallaLor.Ui.Common.Types
{
    /// <summary>
    /// Describes the life of a long task; Done, Cancelled and Error end it. The client's upload and
    /// composition states follow them; the client treats every state after Creating, except
    /// UploadDone, as one a composition can be reverted from.
    /// </summary>
    public enum ProgressState
    {
        NotStarted,
        Busy,
        Done,
        Cancelled,
        Error,
        Queued,
        Waiting,
        Creating,
        Processing,
        InProgress,
        Running,
        Paused,
        Completed,
        Success,
        UploadSuccessful,
        UploadDone,
        Failed,
        Canceled
    }
}
