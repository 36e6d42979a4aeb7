namespace ZallaLor.Client.Networking.Interfaces
{
    /// <summary>
    /// The web service's open connection to the server; the client closes it when it exits
    /// </summary>
    public interface IWebSocket
    {
        void Close();
    }
}
