namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Raised when user clicked on ShutDown (or hit ALT+F4)
    /// but PdfComposition is waiting for SaveAs operation to finish.
    /// </summary>
    public class RequestShutDownEvent
    {
    }
}
