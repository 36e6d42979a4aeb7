/*
 * Exposes the connector settings' user messages as properties that read the project's resources on
 * each access, with nothing cached.
 */
using Qualeto.Settings.Sql.Properties;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// The messages of the connector settings.
    /// </summary>
    internal static class Localization
    {
        public static string ConnectionAlreadyExists => Resources.ConnectionAlreadyExists;

        public static string ConnectionPropertyCannotBeEmpty => Resources.ConnectionPropertyCannotBeEmpty;

        /// <summary>
        /// Reads the ConnectorGuidIsMissingOrInvalid resource.
        /// </summary>
        public static string ConnectorIdParsingError => Resources.ConnectorGuidIsMissingOrInvalid;
    }
}
