/*
 * Declares the lookups a connector uses to read typed properties of named connections, each keyed
 * by a connection id and a property name. Boolean and integer lookups return nullable types, so an
 * implementation can return null where a property has no value.
 */
using System.Collections.Generic;
using System.Net;
using Qualeto.Types;
using Qualeto.Types.Connections;

namespace Qualeto.Connector
{
    public interface IConnectionServices
    {
        byte[] GetBinary(string connectionId, string propertyName);

        bool? GetBoolean(string connectionId, string propertyName);
        
        IReadOnlyDictionary<string,string> GetConnections();
        
        ConnectionString GetConnectionString(string connectionId, string propertyName);
        
        NetworkCredential GetCredential(string connectionId, string propertyName);
        
        int? GetInteger(string connectionId, string propertyName);
        
        /// <summary>
        /// Callers that omit isCached pass true.
        /// </summary>
        string GetOAuth2AccessToken(string connectionId, string propertyName, bool isCached = true);

        bool GetOAuth2Enabled(string connectionId, string propertyName);

        string GetPicklistKey(string connectionId, string propertyName);
        
        string GetString(string connectionId, string propertyName);

        void RegisterCaller(IQualetoConnections component);
        
        /// <summary>
        /// The value is typed as object, so any kind of property value can be passed; the result
        /// reports success as a bool.
        /// </summary>
        bool SetPrivateProperty(string connectionId, string propertyName, object value);
    }
}
