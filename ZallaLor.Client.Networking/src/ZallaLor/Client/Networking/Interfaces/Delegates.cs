/*
 * Signatures for the web service's events, from login, logout and connection to errors, status
 * messages and upload progress.
 */
namespace ZallaLor.Client.Networking.Interfaces
{
    public delegate void UserLoggedInEventHandler(object sender, string username);

    public delegate void UserLoggedOutEventHandler(object sender, string username);

    /// <summary>
    /// Asks the user for credentials; false when the user cancels.
    /// </summary>
    public delegate bool GetLoginDetailsEventHandler(object sender, out string username, out string password, bool isFailedLogin);

    public delegate void ClientConnectedEventHandler(object sender);

    public delegate void WebServiceErrorEventHandler(object sender, string errorMessage);

    public delegate void StatusUpdateEventHandler(object sender, string message);

    /// <summary>
    /// Used as the progress callback that UploadAsync takes; it is given the upload's total and the
    /// amount sent so far.
    /// </summary>
    public delegate void UploadProgressDelegate(object sender, long total, long sent);
}
