using Qualeto.Connector;

namespace Qualeto.Connectors
{
    /// <summary>
    /// A loaded connector with the Guid it is exported under and its icons.
    /// </summary>
    public class QualetoConnectorWrapper : IQualetoConnectorWrapper
    {
        private readonly QualetoResource _resource;

        public QualetoConnectorWrapper(string guid, IQualetoConnector connector, QualetoResource resource)
        {
            Guid = guid;
            Connector = connector;
            _resource = resource;
        }

        public IQualetoConnector Connector { get; }

        public string Guid { get; }

        public IQualetoResource Resource => _resource?.Icons;

        /// <summary>
        /// The name a configured connector instance keeps to find this connector again: its Guid.
        /// </summary>
        public string GetName()
        {
            return Guid;
        }
    }
}
