/*
 * Declares delegates for FTP all-connections-closed and file-received events.
 */
#nullable disable
namespace ZallaLor.SystemTypes.Interfaces;

public delegate void FtpAllConnectionsClosedEventHandler(object sender);

public delegate void FtpFileReceivedEventHandler(object sender, string path, string fileName);
#nullable restore
