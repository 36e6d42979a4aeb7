using ZallaLor.Client.Common;
using ZallaLor.Client.Desktop.Models;
using ZallaLor.Client.UserControls.Interfaces;

namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// The client's session for the run: whether it runs as the cloud pack, and whether it is closing (set when
    /// the application exits).
    /// </summary>
    public class SessionManager : ISessionManager
    {
        public bool IsCloud => AppVariables.Manager.PackType == CapturePackType.Cloud;

        public bool Closing { get; set; }
    }
}
