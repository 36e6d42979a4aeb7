namespace ZallaLor.Client.Networking.Exceptions
{
    /// <summary>
    /// A call to the cloud service failed
    /// </summary>
    public class CloudServiceException : B2CException
    {
        public CloudServiceException(string message) : base(message)
        {
        }
    }
}
