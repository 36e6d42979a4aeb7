/*
 * Copies a connector collection into a new collection of a run-time type, made through its
 * parameterless constructor. It then converts each child with Connector.CreateConnector and adds
 * the children in source order.
 */
using System;
using Qualeto.Connectors;

namespace ZallaLor.Client.Settings.Classes;

public class Connectors
{
    public static IConnectors? CreateConnectors(Type connectorsType, Type connectorType, IConnectors? source)
    {
        if (source == null)
        {
            return null;
        }

        var constructor = connectorsType.GetConstructor(Type.EmptyTypes);

        if (constructor == null)
        {
            return null;
        }

        var connectors = constructor.Invoke(new object[0]) as IConnectors;

        if (connectors == null)
        {
            return null;
        }

        connectors.StoreMetadata = source.StoreMetadata;

        if (source.Connectors != null)
        {
            foreach (var connector in source.Connectors)
            {
                // A child whose copy fails reaches AddConnector as null.
                connectors.AddConnector(Connector.CreateConnector(connectorType, connector));
            }
        }

        return connectors;
    }
}
