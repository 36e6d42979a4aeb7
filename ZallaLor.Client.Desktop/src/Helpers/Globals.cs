namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// State shared by the client's screens for the run.
    /// </summary>
    public static class Globals
    {
        /// <summary>
        /// Set while a long operation runs; the shell clears it when it loads.
        /// </summary>
        public static bool IsProcessing { get; set; }
    }
}
