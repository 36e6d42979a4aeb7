/*
 * Builds a new connection object of a chosen runtime type from an existing one. Create
 * instantiates the type and hands the real work to Copy, which transfers every interface property.
 */
using System;
using Qualeto.Settings.Interfaces;

namespace Qualeto.Settings.Classes
{
    public class ConnectorConnection
    {
        public static IConnectorConnection Create(Type type, IConnectorConnection source)
        {
            if (source == null)
            {
                return null;
            }
            
            // An empty type array asks reflection for a public parameterless constructor, and a
            // type without one yields null here.
            var constructor = type.GetConstructor(new Type[0]);
            if (constructor == null)
            {
                return null;
            }

            // The `as` cast gives null when the constructed object does not implement
            // IConnectorConnection, and Create then returns null.
            var result = constructor.Invoke(new object[0]) as IConnectorConnection;
            if (result == null)
            {
                return null;
            }

            ConnectorConnection.Copy(source, result);
            return result;
        }

        public static void Copy(IConnectorConnection source, IConnectorConnection destination)
        {
            if (source == null || destination == null)
            {
                return;
            }

            // Assigns all nine interface properties, and a null on either side makes the call do
            // nothing.
            destination.Id = source.Id;
            destination.ConnectionId = source.ConnectionId;
            destination.ConnectorId = source.ConnectorId;
            destination.Name = source.Name;
            destination.MaxConnections = source.MaxConnections;
            destination.ConnectionState = source.ConnectionState;
            destination.ErrorMessage = source.ErrorMessage;
            destination.Description = source.Description;
            destination.WillRemove = source.WillRemove;
        }
    }
}
