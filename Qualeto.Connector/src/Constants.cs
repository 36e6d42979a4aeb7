#region Module Imports

using System;

#endregion // Module Imports

namespace Qualeto.Connector
{
    /// <summary>
    /// Represents some constants.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Represents the constructor parameter "ConnectionServices".
        /// </summary>
        public const string ConstructorParameterConnectionServices = "ConnectionServices";

        /// <summary>
        /// Represents the version "2.0".
        /// </summary>
        public const string ConnectorApiVersion20 = "2.0";

        /// <summary>
        /// Represents the string "Guid".
        /// </summary>
        public const string Guid = "Guid";

        /// <summary>
        /// Represents the string "ApiVersion".
        /// </summary>
        public const string ApiVersion = "ApiVersion";

        /// <summary>
        /// Represents the string "ConnectorGuid".
        /// </summary>
        public const string ConnectorGuid = "ConnectorGuid";
    }
}
