/*
 * Event data that hands a Connection to handlers; the reference is set once in the constructor and
 * exposed read-only.
 */
using Qualeto.Connector.RenmeNex.Api.Classes;

namespace Qualeto.Connector.RenmeNex.Helpers
{
    using System;

    public class LoggedInEventArgs : EventArgs
    {
        private readonly Connection connection;

        public Connection Connection
        {
            get {return connection;}
        }

        public LoggedInEventArgs(Connection connection)
        {
            this.connection = connection;
        }
    }
}
