namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when file repository has been cleared.
    /// </summary>
    public class FileRepositoryClearedEvent
    {

    }
}
