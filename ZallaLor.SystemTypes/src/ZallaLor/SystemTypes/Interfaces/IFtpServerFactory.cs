namespace ZallaLor.SystemTypes.Interfaces
{
    /// <summary>
    /// Represents the IFtpServerFactory interface..
    /// </summary>
    public interface IFtpServerFactory
    {
        /// <summary>
        /// Represents the Get method.
        /// </summary>
        /// <returns>Returns the new IFtpServer instance.</returns>
        IFtpServer Get();
    }
}
