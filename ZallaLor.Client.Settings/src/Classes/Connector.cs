/*
 * Builds a connector of a type chosen at run time through its public parameterless constructor,
 * then copies each IConnector property set here from a source connector onto it. Returns null when
 * the source is null, when the type lacks such a constructor, or when the new object does not
 * implement IConnector.
 */
using System;
using Qualeto.Connectors;

namespace ZallaLor.Client.Settings.Classes;

public class Connector
{
    public static IConnector? CreateConnector(Type connectorType, IConnector? source)
    {
        if (source == null)
        {
            return null;
        }

        var constructor = connectorType.GetConstructor(Type.EmptyTypes);

        if (constructor == null)
        {
            return null;
        }

        var connector = constructor.Invoke(new object[0]) as IConnector;

        if (connector == null)
        {
            return null;
        }

        connector.Status = source.Status;

        connector.Name = source.Name;

        connector.InstanceName = source.InstanceName;

        connector.Guid = source.Guid;

        connector.ConnectorVersion = source.ConnectorVersion;

        connector.IsExceptionHandler = source.IsExceptionHandler;

        connector.ContinueOnError = source.ContinueOnError;

        connector.Settings = source.Settings;

        connector.InstanceGuid = source.InstanceGuid;

        return connector;
    }
}
