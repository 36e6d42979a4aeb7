namespace ZallaLor.Client.UserControls.Events
{
    /// <summary>
    /// Asks for the settings window to be closed once its pages allowed it.
    /// </summary>
    public class RequestCloseSettings
    {
    }
}
