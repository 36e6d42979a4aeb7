namespace ZallaLor.SystemTypes.Interfaces
{
    using System;

    /// <summary>
    /// Represents IFtpServerManager.
    /// </summary>
    public interface IFtpServerManager : IDisposable
    {
        /// <summary>
        /// Gets the FtpUserName.
        /// </summary>
        string FtpUserName 
        { 
            // Read-only for callers; the manager supplies this value. It is one of the two
            // credentials a client logs in with, alongside the FTP password.
            get; 
        }

        /// <summary>
        /// Gets the FtpPassword.
        /// </summary>
        string FtpPassword 
        { 
            // Read-only, paired with the FTP user name as the login credentials.
            get; 
        }
        
        /// <summary>
        /// Represents the FtpMetadataFileUploaded method.
        /// </summary>
        /// <param name="fileName">The File name.</param>
        /// <param name="metadataFileName">The MetadataFile name.</param>
        /// <param name="templateGuid">The Template guid.</param>
        void FtpMetadataFileUploaded(string fileName, string metadataFileName, string templateGuid);
    }
}
