namespace Qualeto.Connector
{
    /// <summary>
    /// Signature of IQualetoConnector.LogMessageEvent, following the standard sender and args
    /// pattern.
    /// </summary>
    public delegate void LogMessageEventHandler(object sender, LogMessageEventArgs args);
}
