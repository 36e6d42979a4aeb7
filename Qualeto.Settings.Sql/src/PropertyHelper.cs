using System;
using System.Linq;
using System.Net;
using Qualeto.Settings.Interfaces;
using Qualeto.Types;
using Qualeto.Types.Connections;

namespace Qualeto.Settings.Sql
{
    /// <summary>
    /// Makes connection properties and descriptions from the connectors' property definitions.
    /// </summary>
    public static class PropertyHelper
    {
        /// <summary>
        /// Makes a property of the connection without a value for the definition.
        /// </summary>
        public static IConnectionProperty FromDefinition(IConnectorConnection connection, Guid propertyId,
            PropertyType type, bool required)
        {
            // An empty property; whether a value is required is checked by the definition's validation.
            switch (type)
            {
                case PropertyType.Binary:
                    return new SqlBinaryConnectionProperty(connection, propertyId, null);
                case PropertyType.Boolean:
                    return new SqlBooleanConnectionProperty(connection, propertyId, null);
                case PropertyType.ConnectionString:
                    return new SqlConnectionStringConnectionProperty(connection, propertyId, null);
                case PropertyType.Credential:
                    return new SqlCredentialConnectionProperty(connection, propertyId, null);
                case PropertyType.Integer:
                    return new SqlIntegerConnectionProperty(connection, propertyId, null);
                case PropertyType.OAuth2:
                case PropertyType.OAuth2TokenInfo:
                    return new SqlOAuth2ConnectionProperty(connection, propertyId, null);
                case PropertyType.String:
                    return new SqlStringConnectionProperty(connection, propertyId, null);
                default:
                    throw new NotSupportedException(type.ToString());
            }
        }

        /// <summary>
        /// Makes a description of the definition's property.
        /// </summary>
        public static IConnectionPropertyDescription FromDefinition(Guid definitionId, string name)
        {
            return new SqlConnectionPropertyDescription(definitionId, null) { Name = name };
        }

        /// <summary>
        /// Gets the type of the values of the definition, read from the value type it is declared for.
        /// </summary>
        public static PropertyType GetPropertyType(IPropertyDefinition propertyDefinition)
        {
            var valueType = propertyDefinition.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IPropertyDefinition<>))
                ?.GetGenericArguments()[0];
            if (valueType == typeof(string)) return PropertyType.String;
            if (valueType == typeof(int?)) return PropertyType.Integer;
            if (valueType == typeof(bool?)) return PropertyType.Boolean;
            if (valueType == typeof(byte[])) return PropertyType.Binary;
            if (valueType == typeof(NetworkCredential)) return PropertyType.Credential;
            if (valueType == typeof(ConnectionString)) return PropertyType.ConnectionString;
            if (valueType == typeof(OAuth2Parameters)) return PropertyType.OAuth2;
            return propertyDefinition.Type;
        }

        /// <summary>
        /// User-scoped definitions describe the user's connection; the others the connection.
        /// </summary>
        public static PropertyDefinitionTarget GetTarget(this IPropertyDefinition propertyDefinition)
        {
            return propertyDefinition.Scope == PropertyScope.UserPrivate || propertyDefinition.Scope == PropertyScope.UserPublic
                ? PropertyDefinitionTarget.Description
                : PropertyDefinitionTarget.Connection;
        }

        /// <summary>
        /// Gets the position of the definition among the component's definitions.
        /// </summary>
        public static int GetOrdinal(IQualetoConnections component, IPropertyDefinition propertyDefinition)
        {
            return component.ConnectionPropertyDefinitions.TakeWhile(d => d.Id != propertyDefinition.Id).Count();
        }

        /// <summary>
        /// Marks the connection, its descriptions and properties as saved (or as modified).
        /// </summary>
        public static void AcceptModifications(SqlConnectorConnection connection, bool isModified)
        {
            connection.IsModified = isModified;
            connection.PropertyDescriptions.ForEach(d => d.IsModified = isModified);
            connection.Properties.ForEach(p => p.IsModified = isModified);
        }
    }
}
