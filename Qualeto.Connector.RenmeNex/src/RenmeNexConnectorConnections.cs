/*
 * Declares the connection properties a RenmeNex connection asks for and keeps the connection
 * services handed in by a subclass. The constructor that takes services rejects null and then
 * registers the new instance with those services as their caller, so the instance must be usable
 * by that point. The parameterless constructor skips both steps and leaves ConnectionServices
 * null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Qualeto.Connector.Connections;
using Qualeto.Connector.RenmeNex.Properties;
using Qualeto.Types;
using Qualeto.Types.Connections;

namespace Qualeto.Connector.RenmeNex
{
    public abstract class RenmeNexConnectorConnections : IQualetoConnections
    {
        /// <summary>
        /// Set only in the constructor that takes services, and null when the parameterless
        /// constructor was used.
        /// </summary>
        private readonly IConnectionServices _connectionServices;

        protected RenmeNexConnectorConnections()
        {
        }

        protected RenmeNexConnectorConnections(IConnectionServices connectionServices)
        {
            _connectionServices = connectionServices ?? throw new ArgumentNullException("connectionServices");
            // The call goes through the ConnectionServices property, which returns the field
            // assigned on the line above.
            ConnectionServices.RegisterCaller(this);
        }

        protected IConnectionServices ConnectionServices
        {
            get => _connectionServices;
        }

        /// <summary>
        /// Each read builds a new read-only collection of five definitions, all with global scope:
        /// the server, three ports with defaults of 8443, 9443 and 443, and the credentials. A
        /// caller that keeps the result therefore holds its own collection.
        /// </summary>
        public IReadOnlyCollection<IPropertyDefinition> ConnectionPropertyDefinitions
        {
            get => new ReadOnlyCollection<IPropertyDefinition>(new IPropertyDefinition[] { new StringPropertyDefinition(Guid.Parse("{48ABCE5F-6904-41CF-B23A-1168D5CDDF0A}"), "Server", Resources.Server, Resources.ServerDesc,
            PropertyScope.Global, true, int.MaxValue, null, null, PropertyButtons.None),
            new IntegerPropertyDefinition(Guid.Parse("{437D9D5F-F328-4C60-A4F9-2E2356FEFE88}"), "Content Service Port", Resources.ContentServicePort, Resources.ContentServicePort, PropertyScope.Global, true,
            int.MinValue, int.MaxValue, defaultValue: 8443),
            new IntegerPropertyDefinition(Guid.Parse("{A793AF8C-1512-47AF-9763-DA2136490EF8}"), "Identity Service Port", Resources.IdentityServicePort, Resources.IdentityServicePort, PropertyScope.Global, true,
            int.MinValue, int.MaxValue, defaultValue: 9443),
            new IntegerPropertyDefinition(Guid.Parse("{02353BA3-829C-4DB5-8E93-9B7440E37619}"), "Web Service Port", Resources.WebServicePort, Resources.WebServicePort, PropertyScope.Global, true,
            int.MinValue, int.MaxValue, defaultValue: 443),
            new CredentialPropertyDefinition(Guid.Parse("{71B7B6EE-69B4-4536-A31E-CC19DD8C84F1}"), "Credentials", Resources.Credentials, Resources.Credentials, PropertyScope.Global, true, null) });
        }
    }
}
