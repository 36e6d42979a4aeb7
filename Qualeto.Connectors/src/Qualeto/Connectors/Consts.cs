namespace Qualeto.Connectors
{
    /// <summary>
    /// Names the connector settings compare connectors with.
    /// </summary>
    public static class Consts
    {
        public static class ConnectorNames
        {
            /// <summary>
            /// The document storage connector, listed first among the available connectors.
            /// </summary>
            public const string DocumentStorage = "DocumentStorage";
        }
    }
}
