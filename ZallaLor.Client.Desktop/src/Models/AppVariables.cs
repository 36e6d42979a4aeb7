using ZallaLor.Client.Common;

namespace ZallaLor.Client.Desktop.Models
{
    /// <summary>
    /// Values shared by the whole application for the run.
    /// </summary>
    public static class AppVariables
    {
        public static readonly AppManager Manager = new AppManager();
    }

    /// <summary>
    /// The capture pack this client runs as; the shell and the settings window choose their screens by it.
    /// </summary>
    public class AppManager
    {
        /// <summary>
        /// This executable is the desktop client, so it runs as the Desktop pack.
        /// </summary>
        public CapturePackType PackType { get; set; } = CapturePackType.Desktop;
    }
}
