namespace ZallaLor.Client.Common
{
    /// <summary>
    /// No explicit values, so each member's number follows declaration order; inserting or
    /// reordering members changes the numbers of every later member.
    /// </summary>
    public enum CapturePackType
    {
        /// <summary>
        /// Only allows scanning to the cloud
        /// </summary>
        Cloud,

        /// <summary>
        /// WorkGroup and WorkGroupLocal
        /// </summary>
        Desktop,

        /// <summary>
        /// Server
        /// </summary>
        LocalServer,

        /// <summary>
        /// Allows scanning to cloud and local server
        /// </summary>
        Concurrent,
    }
}
