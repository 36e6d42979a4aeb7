/*
 * Base settings for the RenmeNex connector that add the chosen connection's name and id, each kept
 * as a child node of the XML root that ConnectorSettingsBase provides. The salt is passed straight
 * through to that base.
 */
using Qualeto.CSCommon.Types;
using Qualeto.Connectors;
using System.Windows;
using Qualeto.Connector.RenmeNex.Helpers;
using Qualeto.Connector.RenmeNex.Models;

namespace Qualeto.Connector.RenmeNex
{
    public class RenmeNexConnectorSettingsBase : ConnectorSettingsBase
    {
        private const string ConnectionNode = "connection";
        private const string ConnectionIdNode = "connectionid";

        /// <summary>
        /// Name of the version attribute that the derived settings class sets on Root.
        /// </summary>
        protected const string VersionAttribute = "ver";
        public RenmeNexConnectorSettingsBase(string settings, string salt) : base(settings, salt)
        {
        }

        public string Connection
        {
            get => GetString(ConnectionNode);
            set => Root.Set(ConnectionNode, value);
        }

        public string ConnectionId
        {
            get => GetString(ConnectionIdNode);
            set => Root.Set(ConnectionIdNode, value);
        }
    }
}
