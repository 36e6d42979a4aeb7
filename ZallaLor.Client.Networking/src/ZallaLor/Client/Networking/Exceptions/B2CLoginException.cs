namespace ZallaLor.Client.Networking.Exceptions
{
    /// <summary>
    /// Azure B2C sign-in failed or its token was refused
    /// </summary>
    public class B2CLoginException : B2CException
    {
        public B2CLoginException(string message) : base(message)
        {
        }
    }
}
