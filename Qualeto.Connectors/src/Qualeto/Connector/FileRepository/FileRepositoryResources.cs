namespace Qualeto.Connector.FileRepository.Connector.Properties
{
    /// <summary>
    /// Names shared between the host and the connectors it loads.
    /// </summary>
    public static class FileRepositoryResources
    {
        /// <summary>
        /// The contract name under which the host exports its <see cref="IConnectionServices"/>; connectors import it.
        /// </summary>
        public const string ConnectionContainer = Constants.ConstructorParameterConnectionServices;
    }
}
