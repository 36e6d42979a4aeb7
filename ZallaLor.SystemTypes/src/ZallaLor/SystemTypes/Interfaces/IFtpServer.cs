namespace ZallaLor.SystemTypes.Interfaces
{
    using System;

    /// <summary>
    /// Represents the IFtpServer interface..
    /// </summary>
    public interface IFtpServer : IDisposable
    {
     
        /// <summary>
        /// Represents the initialize method.
        /// </summary>
        /// <param name="port">The port number.</param>
        /// <param name="dataPortFrom">The port range from.</param>
        /// <param name="dataPortTo">The port range to.</param>
        /// <param name="username">The username.</param>
        /// <param name="password">The password.</param>
        /// <param name="ftpDirectory">The ftp directory.</param>
        /// <param name="certificatePath">The certificate path.</param>
        /// <param name="passiveModeHost">The host passive mode ip address.</param>
        void Initialize(
            int port, 
            int dataPortFrom, 
            int dataPortTo, 
            string username, 
            string password, 
            string ftpDirectory,
            string certificatePath,
            string passiveModeHost);

        /// <summary>
        /// Represents the Deactivate method.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Occurs when file received. 
        /// </summary>
        event FtpFileReceivedEventHandler FileReceived;

        /// <summary>
        /// Occurs when all connections are closed.
        /// </summary>
        event FtpAllConnectionsClosedEventHandler AllConnectionsClosed;
    }
}
