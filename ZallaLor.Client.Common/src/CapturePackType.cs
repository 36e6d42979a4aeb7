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

        // The members RegistryHelpers maps the "Capture Pack" registry value to (0 DesktopClient, 1 Undefined,
        // 2 MobileClient, 3 Standalone). Added after the others so their numbers stay as they were.

        /// <summary>
        /// No or unknown capture pack recorded
        /// </summary>
        Undefined,

        DesktopClient,

        MobileClient,

        Standalone,

        /// <summary>
        /// A local single-user pack (the pack ZallaLor.Client.UserControls's ApplicationProperties reports)
        /// </summary>
        LocalSingleUserAxis,

        // The installation types ZallaLor.Client.UserControls's Info page tells apart besides Standalone and Concurrent.

        /// <summary>
        /// A client of a ZallaLor server
        /// </summary>
        ZALLALOR,

        /// <summary>
        /// A third-party (jack) installation that updates from its local server
        /// </summary>
        ThirdParty,
    }
}
