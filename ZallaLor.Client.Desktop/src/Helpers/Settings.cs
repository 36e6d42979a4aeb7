namespace ZallaLor.Client.Desktop
{
    /// <summary>
    /// The client's own configuration sections.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The name of the NLog factory section a logging file describes: "NLogLoggingConfiguration" when its root
        /// element is nlog, else empty. T names the reader the section was read with.
        /// </summary>
        public static string GetNLogFactorySection<T>(string rootName)
        {
            return string.Equals(rootName, "nlog", System.StringComparison.OrdinalIgnoreCase) ? "NLogLoggingConfiguration" : string.Empty;
        }
    }
}
